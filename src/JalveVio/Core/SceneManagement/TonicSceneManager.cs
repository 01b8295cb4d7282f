/*
 * On Awake, records itself as the static instance, targets 60 frames per second, and loads the
 * gameplay scene additively. It skips the load if a loaded scene already has that name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalveVio.Core.SceneManagement
{
    public class TonicSceneManager : MonoBehaviour
    {
        public static TonicSceneManager instance;

        [SerializeField]
        private string gameplayScene;

        [SerializeField]
        private string debugScene;

        private void Awake()
        {
            instance = this;

            Application.targetFrameRate = 60;

            bool gameplaySceneLoaded = false;
            // Checks the names of all loaded scenes, for example when the gameplay scene was
            // already opened in the editor.
            if (SceneManager.sceneCount > 0)
            {
                for (int i = 0; i < SceneManager.sceneCount; ++i)
                {
                    if (SceneManager.GetSceneAt(i).name == gameplayScene)
                    {
                        gameplaySceneLoaded = true;
                        break;
                    }
                }
            }

            if (!gameplaySceneLoaded)
            {
                // Additive mode keeps this scene loaded next to the gameplay scene.
                SceneManager.LoadScene(gameplayScene, LoadSceneMode.Additive);
            }
        }

        /// <summary>
        /// SetActiveScene needs a loaded scene, so call this only after the additive load has
        /// finished.
        /// </summary>
        public void SetGameplaySceneToActiveScene()
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(gameplayScene));
        }
    }
}
