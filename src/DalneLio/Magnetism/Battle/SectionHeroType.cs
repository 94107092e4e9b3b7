/*
 * The hero kinds, each a colour paired with a shape.
 */
namespace DalneLio.Magnetism.Battle
{
    public enum SectionHeroType
    {
        BlueCube,
        BlueCircle,
        RedCube,
        RedCircle
    }
}
