/*
 * Waits 1.1 seconds after start, then tweens the assigned RectTransform's local Y to 350 over 15
 * seconds, and kills the tween if the object is disabled.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// 开发者窗口打开的时候,多出来的东西,会动
    /// </summary>
    public class DeveloperWindowController : MonoBehaviour
    {
        public RectTransform rt;

        private Tweener _tweener;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(1.1f);
            _tweener = rt.DOLocalMoveY(350f, 15f);
        }


        void OnDisable()
        {
            if (_tweener!=null) _tweener.Kill();
        }
	
	}
}
