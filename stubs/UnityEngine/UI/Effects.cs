// Stand-in for UnityEngine.UI.Outline and GraphicRaycaster (engine stand-in): components the game only finds and enables.
// A disabled GraphicRaycaster keeps the pointer from hitting its canvas's graphics (EventSystem.IsPointerOverGameObject).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Outline : UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }
}
