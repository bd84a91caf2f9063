/*
 * An asset loader that never finds anything: ContainsAsset is always false, and TryLoadAsset
 * returns false with a null asset.
 */
using Brarario;
using Brarario.Collections;
using UnityEngine;

namespace Brarario.Unity.Utils {
    public class EditorAssetsLoader : IAlternativeAssetLoader {
        public bool ContainsAsset(string assetPath) => false;

        public bool TryLoadAsset<T>(string path, out T asset) where T : Object {
            asset = null;
            return false;
        }
    }

}
