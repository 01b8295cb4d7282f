/*
 * Animates a TextMeshPro field counting from one integer to another with DOTween. The current
 * value of each field is kept in a dictionary that the tween reads from and writes to.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

namespace JalveVio.Core.UI {
	
	public static class TextNumberTweener {

		static Dictionary<TextMeshProUGUI, int> tweenLookup = new Dictionary<TextMeshProUGUI, int>();


		// *****************
		// Public Methods

		public static void TweenText (TextMeshProUGUI textField, string formattableString, int startingNumber, int endingNumber, float time, float delay, Action onComplete, Ease ease = Ease.OutQuad) {
			// Each field can have only one count running; Add throws if the field is tweened again
			// before the earlier tween completes and removes its entry.
			tweenLookup.Add(textField, startingNumber);
			DOTween.To(() => tweenLookup[textField], x => UpdateText(textField, x, formattableString), endingNumber, time)
			.SetDelay(delay)
			.SetEase(ease)
			.OnComplete(() => {
				tweenLookup.Remove(textField);
				if (onComplete != null) { onComplete.Invoke(); }
			});
		}

		static void UpdateText (TextMeshProUGUI textField, int x, string formattableString) {
			tweenLookup[textField] = x;
			textField.text = string.Format(formattableString, x.ToString());
		}
	}

}
