/*
 * Runs an on-device debug overlay that collects every Unity log message into one text view, newest
 * first. Start hides the overlay canvas and selects the log panel. Update opens the canvas when
 * three or more fingers touch the screen. Close, ShowCommands, ShowLog and ResetAll are public so
 * buttons can hide the overlay, switch between the two panels, or clear the log.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalveVio.Core.DebugControl
{
    public class DebugManager : MonoBehaviour
    {
        [SerializeField]
        private Canvas debugCanvas;

        [SerializeField]
        private SafeArea safeArea;

        [SerializeField]
        private GameObject CommandsPanel;

        [SerializeField]
        private GameObject logPanel;

        [SerializeField]
        private TMPro.TextMeshProUGUI logText;

        [SerializeField]
        private string standardColor = "#f2f2f2";

        [SerializeField]
        private string warningColor = "#f1c015";

        [SerializeField]
        private string errorColor = "#c50000";

        /// <summary>
        /// Marks that the current multi-touch press has already opened the overlay. Without it,
        /// closing the overlay while three fingers are still down would reopen it on the next
        /// frame.
        /// </summary>
        private bool touchDown;

        private void Start()
        {
            // Hiding needs both the canvas and its object switched off. Close does the same, and
            // Update reverses both.
            debugCanvas.enabled = false;
            debugCanvas.gameObject.SetActive(false);
            ShowLog();
        }

        private void OnEnable()
        {
            Application.logMessageReceived += Application_logMessageReceived;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= Application_logMessageReceived;
        }

        /// <summary>
        /// Only Warning and Error get their own colours; every other log type uses standardColor.
        /// The stack trace is not shown.
        /// </summary>
        private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            string color = standardColor;
            if(type == LogType.Warning)
            {
                color = warningColor;
            }
            if (type == LogType.Error)
            {
                color = errorColor;
            }

            // The new message goes in front of the existing text. For example, a warning "x"
            // logged over the text "y" gives "<color=#f1c015>x</color>\n\ny". The text keeps
            // growing until ResetAll clears it.
            logText.text = string.Format("<color={0}>{1}</color>\n\n{2}", color, condition, logText.text);
        }

        /// <summary>
        /// A press of three or more touches opens the overlay, once per press.
        /// </summary>
        private void Update()
        {
            if (Input.touchCount >= 3)
            {
                if (!touchDown)
                {
                    touchDown = true;
                    debugCanvas.enabled = true;
                    debugCanvas.gameObject.SetActive(true);
                }
            }
            else
            {
                // Fewer than three touches ends the press, so the next three-finger press can open
                // the overlay again.
                touchDown = false;
            }
        }

        public void Close()
        {
            debugCanvas.enabled = false;
            debugCanvas.gameObject.SetActive(false);
        }

        public void ShowCommands()
        {
            logPanel.SetActive(false);
            CommandsPanel.SetActive(true);
        }

        public void ShowLog()
        {
            logPanel.SetActive(true);
            CommandsPanel.SetActive(false);
        }

        public void ResetAll()
        {
            logText.text = string.Empty;
        }
    }
}
