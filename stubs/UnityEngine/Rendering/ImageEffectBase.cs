// Stand-in for Unity's standard assets (not their code): the base of the full-screen image effects.
// It holds the effect's shader and makes the material from it on first use; no frame is rendered,
// so OnRenderImage is never called.
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        Material _Material;

        protected Material material
        {
            get
            {
                if (_Material == null) _Material = new Material(shader) { hideFlags = HideFlags.HideAndDontSave };
                return _Material;
            }
        }
    }
}
