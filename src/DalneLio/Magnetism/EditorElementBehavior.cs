using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// A placed part of a section, which exports its data as the part type it was made as.
    /// </summary>
    public class EditorElementBehavior : EditorCommonDataBehavior
    {
        public ComponentType Type;

        public override void InitTypeData(EditorComponentModel model)
        {
            base.InitTypeData(model);
            Type = model.Type;
        }

        public override IElementComponent GetComponontData()
        {
            return new ElementComponentData
            {
                ComponentType = Type,
                CommonData = GetComponentCommonData()
            };
        }
    }
}
