using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// Grows the label toward 42 while its map is the current one, and shrinks it toward 32
    /// otherwise.
    /// </summary>
    public class MapUITextSize : MonoBehaviour
    {
        const int TEXT_SIZE_MIN = 32;
        const int TEXT_SIZE_MAX = 42;

        const float TEXT_SIZE_SPEED = 0.25f;
        public int MapId;
        /// <summary>
        /// Stays 0 until the first EnterMapSignal arrives.
        /// </summary>
        int CurMapId;
        // Use this for initialization
        void Start()
        {
            SignalManager.EnterMapSignal.AddListener(EnterMapSignal);
            GetComponent<Text>().fontSize = TEXT_SIZE_MIN;
        }

        public void OnDestroy()
        {
            // Removed here so the signal does not call into a destroyed object.
            SignalManager.EnterMapSignal.RemoveListener(EnterMapSignal);
        }


        void EnterMapSignal(int _mapId)
        {
            CurMapId = _mapId;
        }

        // Update is called once per frame
        void Update()
        {
            if (CurMapId == MapId)
            {
                // Moves a quarter of the remaining distance each frame and rounds up, so the last
                // step reaches 42. Example: 32 + 0.25 × 10 = 34.5, so 35.
                GetComponent<Text>().fontSize = Mathf.CeilToInt(Mathf.Lerp(GetComponent<Text>().fontSize, TEXT_SIZE_MAX, TEXT_SIZE_SPEED));
            }
            else
            {
                GetComponent<Text>().fontSize = (int)Mathf.Lerp(GetComponent<Text>().fontSize, TEXT_SIZE_MIN, TEXT_SIZE_SPEED);
            }
        }
    }
}
