/*
 * Base for editor section areas. InitAreaData stores the saved local position and marks the area
 * as loaded, Start then moves the transform there, and GetAreaCommonData exports the live local
 * position. Subclasses override GetAreaData, which returns null here.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorSectionAreaCommonBehavior : MonoBehaviour
    {
        [HideInInspector]
        public Vector3 localPos;

        protected bool IsInit = false;

        protected SectionAreaCommonData GetAreaCommonData()
        {
            return new SectionAreaCommonData()
            {
                LocalPosition = transform.localPosition
            };
        }

        public virtual ISectionArea GetAreaData() { return null; }

        public virtual void Start()
        {
            if (!IsInit) return;
            transform.localPosition = localPos;
        }

        public virtual void InitAreaData(ISectionArea data)
        {
            IsInit = true;
            localPos = data.AreaCommonData.LocalPosition;
        }
    }
}
