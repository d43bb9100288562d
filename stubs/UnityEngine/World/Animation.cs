// Stand-in for UnityEngine.Animation (engine stand-in; the game only holds references to it).
namespace UnityEngine
{
    public sealed class Animation : Behaviour { }
}
