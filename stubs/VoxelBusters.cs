// Stand-in for the VoxelBusters native plug-in: the types its demo scripts name, with no behaviour.
namespace VoxelBusters.NativePlugins
{
    public class NPDisabledFeatureDemo : UnityEngine.MonoBehaviour
    {
    }

    public class AddressBookContact
    {
    }
}

namespace VoxelBusters.Utility
{
    public class GUIScrollView
    {
    }
}
