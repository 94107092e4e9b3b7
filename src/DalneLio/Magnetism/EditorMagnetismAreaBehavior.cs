/*
 * Magnetism area whose radius is its uniform local scale. After the base class restores the
 * position, Start applies the saved radius, but only for a loaded area. Export reads the x scale
 * back, rounded to 2 decimals, so scaling the object by hand in the editor changes the saved
 * radius.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorMagnetismAreaBehavior : EditorSectionAreaCommonBehavior
    {
        public float 区域半径 = 1.0f;

        public override void Start()
        {
            base.Start();
            if (!IsInit) return;
            transform.localScale = new Vector3(区域半径, 区域半径, 区域半径);
        }

        public override ISectionArea GetAreaData()
        {
            return new MagnetismAreaData()
            {
                AreaCommonData = GetAreaCommonData(),
                Radius = EditorCommonDataBehavior.GetCorrectFloat(transform.localScale.x, 2)
            };
        }

        public override void InitAreaData(ISectionArea data)
        {
            base.InitAreaData(data);
            MagnetismAreaData d = (MagnetismAreaData)data;
            区域半径 = d.Radius;
        }
    }
}
