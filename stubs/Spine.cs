// Stand-in for the skeletal-animation runtime (Spine, Spine.Unity): a skeleton that keeps its skin,
// starting with the component's initial skin name.
using UnityEngine;

namespace Spine
{
    public sealed class Skin
    {
        public string Name { get; }
        public Skin(string name) { Name = name; }
    }

    public sealed class Skeleton
    {
        public Skin Skin { get; private set; }
        public Skeleton(string skinName) { SetSkin(skinName); }
        public void SetSkin(string skinName) => Skin = new Skin(skinName);
    }
}

namespace Spine.Unity
{
    public sealed class SkeletonMecanim : MonoBehaviour
    {
        public string initialSkinName = "default";
        Skeleton built;
        public Skeleton skeleton => built ?? (built = new Skeleton(initialSkinName));
    }
}
