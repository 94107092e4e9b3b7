using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// A story: when it has played, or when the player taps it, it is marked as seen and the
    /// game goes on to the menu.
    /// </summary>
    public class StoryView : MonoBehaviour
    {
        public float PlayTime = 6f;

        private bool ended = false;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(PlayTime);
            OnClickEndStory();
        }

        public void OnClickEndStory()
        {
            if (ended)
            {
                return;
            }
            ended = true;
            ES2.Save(true, StoryKey.FIRST_STORY_KEY.ToString());
            GameSceneManager.Instance.ChangeScene(GameScene.Menu, null, true, true, true);
        }
    }
}
