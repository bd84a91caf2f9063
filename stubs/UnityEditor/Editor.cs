// Stand-in for the Unity editor's assembly: the editor is not rebuilt, and nothing in it is obfuscated.
namespace UnityEditor
{
    public class Editor
    {
    }
}
