/*
 * Names the game's scenes and play modes, plus the story key whose name marks the first story as
 * seen.
 */
namespace DalneLio.Magnetism
{
    public enum GameScene
    {
        Undefined,
        Logo,
        Loading,
        Story,
        Menu,
        Battle,
        EndlessBattle,
        Transation
    }

    public enum PlayMode
    {
        Day,
        Night,
        Endless
    }

    public enum StoryKey
    {
        FIRST_STORY_KEY
    }
}
