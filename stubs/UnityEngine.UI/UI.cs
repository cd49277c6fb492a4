// A plain stand-in for the Unity engine's UI package: components that hold what the game sets.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
    }
}
