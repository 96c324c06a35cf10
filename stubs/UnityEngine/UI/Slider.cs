// Stand-in for UnityEngine.UI's Slider (Unity does not run here): the game only names the type.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
    }
}
