/*
 * Moves a track section either along a straight line or around a fixed point with DOTween,
 * starting the motion when the battle controller raises its game-start event. One of the two Init
 * methods must run before that event, because OnGameStart builds the tween from whichever data was
 * stored. The tween is kept after it finishes, so ResetMove can restart it and OnDestroy can kill
 * it.
 */
using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 赛道的直线和圆周运动
    /// </summary>
    public class SectionMovement : MonoBehaviour
    {
        private LinearMovementData? linearData = null;  //直线运动的数据
        private CircleMovementData? circleData = null;  //圆周运动的数据
        private Transform rotateRoot = null;            //绕定点转动的中心坐标
        private Tweener sectionTweener = null;          //段运动的动画

        void Awake()
        {
            // The handler is added here and removed in OnDestroy, so the section only reacts to
            // game start while it exists.
            BattleController.Instance.GameStartEvent += OnGameStart;
        }

        /// <summary>
        /// 初始化直线运动
        /// </summary>
        public void InitLinearMove(LinearMovementData moveData)
        {
            this.linearData = moveData;
            // The section is placed at the start point now; the tween later moves it from its
            // current local position to EndPoint.
            transform.localPosition = moveData.StartPoint;
        }

        /// <summary>
        /// 初始化圆周运动
        /// </summary>
        public void InitCircleMove(CircleMovementData moveData)
        {
            this.circleData = moveData;
            //赛道绕定点转需要通过挂载在定点上的空物体来转动,mid挂载在空物体上
            rotateRoot = new GameObject("RotateAxle").transform;
            rotateRoot.position = moveData.FixedPoint;
            rotateRoot.localEulerAngles = Vector3.zero;
            // Passing false keeps the local coordinates, so FixedPoint ends up relative to the
            // section's original parent.
            rotateRoot.SetParent(transform.parent, false);
            // Passing true keeps the section's world position, so turning the root swings the
            // section around the fixed point.
            transform.SetParent(rotateRoot, true);
        }


        /// <summary>
        /// 根据赛道下注情况重置赛道的动画
        /// </summary>
        public void ResetMove()
        {
            // This depends on the tweener created in OnGameStart.
            sectionTweener.Restart(true);
        }


        private void OnGameStart()
        {
            // The linear data is checked first, so it wins if both Init methods were called.
            if (linearData != null)
            {
                //设置赛道直线位移动画
                sectionTweener = transform
                    .DOLocalMove(linearData.Value.EndPoint, linearData.Value.Speed, false)
                    .SetSpeedBased()    //(普通)速度模式，使得相等的速度下所有的Tween持续时间一致
                    .SetAutoKill(false);//(普通)禁止完成后被自动清理
                // Loop types other than these two play one pass and stop at the end.
                switch (linearData.Value.LoopType)
                {
                    case MovementLoopType.Restart:
                        sectionTweener.SetLoops(-1, LoopType.Restart);
                        break;
                    case MovementLoopType.PingPong:
                        sectionTweener.SetLoops(-1, LoopType.Yoyo);
                        break;
                }
            }
            else if (circleData != null)
            {
                //使赛道直接绕定点（空物体）旋转
                sectionTweener = rotateRoot
                    .DOLocalRotate((circleData.Value.IsClockwise ? Vector3.back : Vector3.forward) * 360, circleData.Value.Speed, RotateMode.LocalAxisAdd)
                    .SetSpeedBased()    //(普通)速度模式，使得相等的速度下所有的Tween持续时间一致
                    .SetAutoKill(false);//(普通)禁止完成后被自动清理
                // One loop adds a full 360-degree turn about local z, negative when clockwise;
                // because the tween is speed-based, a Speed of 90 gives four seconds per turn.
                switch (circleData.Value.LoopType)
                {                   //(普通)循环次数
                    case MovementLoopType.Restart:
                        sectionTweener.SetLoops(-1, LoopType.Restart);
                        break;
                    case MovementLoopType.PingPong:
                        sectionTweener.SetLoops(-1, LoopType.Yoyo);
                        break;
                }
            }
        }

        void OnDestroy()
        {
            if (sectionTweener != null && sectionTweener.IsActive())
            {
                sectionTweener.Kill();//(普通)如果Tween还没被杀掉（运行、暂停或已完成），杀掉Tween
            }
            BattleController.Instance.GameStartEvent -= OnGameStart;
        }
    }
}
