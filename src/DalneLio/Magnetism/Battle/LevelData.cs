using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The parts a section is built from.
    /// </summary>
    public enum ComponentType
    {
        Hero,
        Block,
        Board
    }

    /// <summary>
    /// How physics treats a part; the editor's EditorComponentPhysicType in the same order.
    /// </summary>
    public enum ComponentPhysicType
    {
        Static,
        Collidable,
        UseGravity,
        Physic
    }

    public enum MovementType
    {
        None,
        Linear,
        Circle
    }

    public enum MovementLoopType
    {
        Once,
        Restart,
        PingPong
    }

    public enum EditorComponentPhysicType
    {
        静止或匀速运动物体,
        可碰撞物体,
        受重力物体,
        物理物体
    }

    public enum EditorMovementType
    {
        静止,
        线性,
        绕圈
    }

    public enum EditorMovementLoopType
    {
        单次,
        重新开始,
        往返
    }

    public struct LinearMovementData
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public float Speed { get; set; }
        public MovementLoopType LoopType { get; set; }
    }

    public struct CircleMovementData
    {
        /// <summary>
        /// The point the part circles, in the section's space.
        /// </summary>
        public Vector3 FixedPoint { get; set; }
        public float Speed { get; set; }
        public bool IsClockwise { get; set; }
        public MovementLoopType LoopType { get; set; }
    }

    /// <summary>
    /// What every part of a section has: its placement, physics and movement.
    /// </summary>
    public struct ComponentCommonData
    {
        public Vector3 LocalPosition { get; set; }
        public float LocalRotation { get; set; }
        public bool IsMirrorRotate { get; set; }
        public int OrderInLayer { get; set; }
        public ComponentPhysicType PhysicType { get; set; }
        public float Mass { get; set; }
        public float Friction { get; set; }
        public MovementType MoveType { get; set; }
        public LinearMovementData LinearData { get; set; }
        public CircleMovementData CircleData { get; set; }
    }

    public interface IElementComponent
    {
        ComponentType ComponentType { get; }
        ComponentCommonData CommonData { get; }
    }

    /// <summary>
    /// One part of a section's level data.
    /// </summary>
    public class ElementComponentData : IElementComponent
    {
        public ComponentType ComponentType { get; set; }
        public ComponentCommonData CommonData { get; set; }
    }

    public struct SectionAreaCommonData
    {
        public Vector3 LocalPosition { get; set; }
    }

    public interface ISectionArea
    {
        SectionAreaCommonData AreaCommonData { get; }
    }

    /// <summary>
    /// An area of a section where magnetism acts.
    /// </summary>
    public struct MagnetismAreaData : ISectionArea
    {
        public SectionAreaCommonData AreaCommonData { get; set; }
        public float Radius { get; set; }
    }

    /// <summary>
    /// The editor's description of a part type: its view and the physics it starts with.
    /// </summary>
    public class EditorComponentModel
    {
        public ComponentType Type { get; set; }
        public string PrefabPath { get; set; }
        public ComponentPhysicType? PhysicType { get; set; }
    }
}
