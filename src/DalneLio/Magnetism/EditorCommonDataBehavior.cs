/*
 * Base behaviour for placeable level components that runs in edit mode. It moves a component
 * between its saved record and the scene: InitComponentData copies a record into the fields and
 * sets IsInit. Start then applies the position, rotation and mirror, and turns the stored
 * world-space circle centre into an offset from the parent. GetComponentCommonData builds a record
 * back from the live transform and these fields, rounding the values and turning the offset back
 * into world space. InitComponentData has to run before Start, and Start has to run before a
 * circle-movement export, because Start caches the parent.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// 所有可增加组建共通的属性以及方法，子类继承后重载修改
    /// </summary>
    [ExecuteInEditMode]
    public class EditorCommonDataBehavior : MonoBehaviour
    {

        #region //通用的数据

        /// <summary>
        /// 在父物体的位置
        /// </summary>
        [HideInInspector]
        public Vector2 LocalPosition;

        /// <summary>
        /// 在父物体的旋转
        /// </summary>
        [HideInInspector]
        public float LocalRotation;

        /// <summary>
        /// 是否镜像翻转
        /// </summary>
        public bool 是否镜像翻转;

        /// <summary>
        /// 物理应用类型
        /// </summary>
        public EditorComponentPhysicType 组件物理类型;

        /// <summary>
        /// 运动类型
        /// </summary>
        public EditorMovementType 运动类型;

        /// <summary>
        /// 运动的起点
        /// </summary>
        public Vector2 运动的起点;
        /// <summary>
        /// 运动的终点
        /// </summary>
        public Vector2 运动的终点;
        /// <summary>
        /// 直线运动速度
        /// </summary>
        public float 线性运动速度;
        /// <summary>
        /// 直线运动循环模式
        /// </summary>
        public EditorMovementLoopType 线性循环类型;

        /// <summary>
        /// 环绕点
        /// </summary>
        public Vector2 环绕点;
        /// <summary>
        /// 圆周运动速度
        /// </summary>
        public float 线圈运动速度;

        /// <summary>
        /// 如果是绕圈类型，是否是顺时针
        /// </summary>
        public bool 是否是顺时针运动;

        /// <summary>
        /// 圆周运动循环模式
        /// </summary>
        public EditorMovementLoopType 线圈循环类型;

        #endregion

        #region //根据不同的物理类型需要的变量

        /// <summary>
        /// Both start at -1 until InitComponentData or the inspector sets them.
        /// GetComponentCommonData copies them into the record only for the physics types that use
        /// them.
        /// </summary>
        public float 设置质量 = -1.0f;
        public float 摩擦力 = -1.0f;

        #endregion

        /// <summary>
        /// Set only by InitComponentData. When it is false, Start changes nothing, so a component
        /// placed by hand in the editor keeps its own transform.
        /// </summary>
        protected bool IsInit = false;


        /// <summary>
        /// Null until Start or OnDrawGizmos assigns it. The circle branch of GetComponentCommonData
        /// dereferences it.
        /// </summary>
        Transform ParetntTransform;

        public virtual void Start()
        {
            ParetntTransform = transform.parent;

            if (IsInit)
            {
                // The Y flip comes first, then LocalRotation is added to the current z angle
                // rather than replacing it. Example: z 10 plus LocalRotation 30 gives 40.
                CheckRotation();
                transform.localPosition = LocalPosition;

                Quaternion qua = transform.localRotation;
                qua.eulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + LocalRotation);
                transform.localRotation = qua;

                // The record holds the centre in world space, while the field holds it relative to
                // the parent. Example: a centre of (5,2) with the parent at (3,1) is stored as
                // (2,1), and export adds the parent back to give (5,2). Assigning the Vector3 to
                // the Vector2 drops z.
                环绕点 = new Vector3(
                                    环绕点.x - ParetntTransform.position.x,
                                    环绕点.y - ParetntTransform.position.y,
                                    0);
            }
        }
        /// <summary>
        /// Remembers the last mirror state applied, so the rotation is rewritten only when the flag
        /// changes. It starts false, so a flag that is true flips the object on the first check.
        /// </summary>
        bool IsMirro;
        void CheckRotation()
        {
            if (IsMirro != 是否镜像翻转)
            {
                // Mirroring is a 180° turn about Y, and the x and z angles are kept.
                int target = 是否镜像翻转 ? 180 : 0;
                Quaternion qua = transform.localRotation;
                qua.eulerAngles = new Vector3(transform.localEulerAngles.x, target, transform.localEulerAngles.z);
                transform.localRotation = qua;
                IsMirro = 是否镜像翻转;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Polled every frame, in edit mode too, so ticking the inspector box flips the object
            // straight away.
            CheckRotation();
        }

        /// <summary>
        /// 得到组建想要描述的数据(需要各自实现）
        /// </summary>
        /// <returns></returns>
        public virtual IElementComponent GetComponontData() { return null; }

        /// <summary>
        /// 为组建赋值类型数据
        /// </summary>
        /// <param name="model"></param>
        public virtual void InitTypeData(EditorComponentModel model)
        {
            // A missing physics type falls back to 静止或匀速运动物体.
            if (model.PhysicType.HasValue)
                组件物理类型 = (EditorComponentPhysicType)model.PhysicType.Value;
            else
                组件物理类型 = EditorComponentPhysicType.静止或匀速运动物体;
        }

        /// <summary>
        /// 使用xml数据为组件赋初始值
        /// </summary>
        /// <param name="idata"></param>
        public virtual void InitComponentData(IElementComponent idata)
        {
            IsInit = true;
            ComponentCommonData data = idata.CommonData;
            LocalPosition = data.LocalPosition;
            LocalRotation = data.LocalRotation;
            是否镜像翻转 = data.IsMirrorRotate;

            // Hero components carry their sprite on a child named "Hero", and all other components
            // carry it on this object.
            if (idata.ComponentType == ComponentType.Hero)
            {
                SpriteRenderer heroSpr = transform.FindChild("Hero").GetComponent<SpriteRenderer>();
                heroSpr.sortingOrder = data.OrderInLayer;
            }
            else
            {
                SpriteRenderer sprRenderer = GetComponent<SpriteRenderer>();
                sprRenderer.sortingOrder = data.OrderInLayer;
            }
            


            // These casts between record enums and editor enums assume the two sets share the same
            // underlying values.
            组件物理类型 = (EditorComponentPhysicType)data.PhysicType;
            设置质量 = data.Mass;
            摩擦力 = data.Friction;
            运动类型 = (EditorMovementType)data.MoveType;
            运动的起点 = data.LinearData.StartPoint;
            运动的终点 = data.LinearData.EndPoint;
            线性运动速度 = data.LinearData.Speed;
            线性循环类型 = (EditorMovementLoopType)data.LinearData.LoopType;
            环绕点 = data.CircleData.FixedPoint;
            线圈运动速度 = data.CircleData.Speed;
            是否是顺时针运动 = data.CircleData.IsClockwise;
            线圈循环类型 = (EditorMovementLoopType)data.CircleData.LoopType;
        }


        /// <summary>
        /// 构造公共数据
        /// </summary>
        /// <returns></returns>
        protected ComponentCommonData GetComponentCommonData()
        {

            ComponentCommonData data = new ComponentCommonData();
            // The position is read from the live transform, not from LocalPosition, so moves made
            // in the editor are saved. It is rounded to 2 decimals and z is dropped.
            data.LocalPosition = GetCorrectPosition(transform.localPosition);
            // Only z is saved, rounded to 1 decimal; the Y mirror is saved as the flag below.
            data.LocalRotation = GetCorrectFloat(transform.localEulerAngles.z, 1);
            data.IsMirrorRotate = 是否镜像翻转;
            data.PhysicType = (ComponentPhysicType)组件物理类型;

            SpriteRenderer sprRenderer = GetComponent<SpriteRenderer>();
            if (sprRenderer != null)
            {
                data.OrderInLayer = sprRenderer.sortingOrder;
            }
            else
            {
                // With no renderer on this object, the first SpriteRenderer in the children is
                // used, which for example finds the "Hero" child.
                data.OrderInLayer = GetComponentInChildren<SpriteRenderer>().sortingOrder;
            }


            // Mass is saved for UseGravity and Physic, and friction for those two plus Collidable.
            // Any other type leaves the record's defaults.
            if (data.PhysicType == ComponentPhysicType.UseGravity || data.PhysicType == ComponentPhysicType.Physic)
            {
                data.Mass = 设置质量;
            }

            if (data.PhysicType == ComponentPhysicType.UseGravity || data.PhysicType == ComponentPhysicType.Physic || data.PhysicType == ComponentPhysicType.Collidable)
            {
                data.Friction = 摩擦力;
            }

            data.MoveType = (MovementType)运动类型;
            // Only the block for the chosen movement type is filled in; the other keeps its
            // default.
            if (data.MoveType == MovementType.Linear)
            {
                data.LinearData = new LinearMovementData()
                {
                    StartPoint = 运动的起点,
                    EndPoint = 运动的终点,
                    Speed = 线性运动速度,
                    LoopType = (MovementLoopType)线性循环类型
                };

            }
            else if (data.MoveType == MovementType.Circle)
            {
                data.CircleData = new CircleMovementData()
                {
                    FixedPoint = ParetntTransform.position + new Vector3(环绕点.x, 环绕点.y, 0),
                    Speed = 线圈运动速度,
                    IsClockwise = 是否是顺时针运动,
                    LoopType = (MovementLoopType)线圈循环类型
                };
            }


            return data;
        }


        /// <summary>
        /// Draws the linear path or the circle centre in the Scene view, offset by the parent. The
        /// parent is fetched here when it is missing because gizmos can draw before Start.
        /// </summary>
        void OnDrawGizmos()
        {
            if (ParetntTransform == null)
            {
                ParetntTransform = transform.parent;
            }
            if (运动类型 == EditorMovementType.线性)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(
                    ParetntTransform.position + new Vector3(运动的起点.x, 运动的起点.y, 0),
                    ParetntTransform.position + new Vector3(运动的终点.x, 运动的终点.y, 0));
            }
            else if (运动类型 == EditorMovementType.绕圈)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(ParetntTransform.position + new Vector3(环绕点.x, 环绕点.y, 0), 0.1f);
            }
        }


        public static Vector3 GetCorrectPosition(Vector3 vec)
        {
            return new Vector3(GetCorrectFloat(vec.x, 2), GetCorrectFloat(vec.y, 2), 0);
        }

        /// <summary>
        /// Multiplies by 10^degree, rounds with Convert.ToInt32 (to nearest, ties to even), then
        /// divides back. Example: (1.2345, 2) gives 123.45, then 123, then 1.23. A degree of 0
        /// gives a whole number. Products outside the int range make Convert.ToInt32 throw an
        /// OverflowException.
        /// </summary>
        public static float GetCorrectFloat(float rf, int degree)
        {
            int multi = 1;
            for (int i = 0; i < degree; i++)
            {
                multi *= 10;
            }
            int intRes = System.Convert.ToInt32(rf * multi);
            return intRes / (float)multi;
        }
    }
}
