// Stand-in for Unity's UI package (UnityEngine.UI): a Text only holds its text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
