/*
 * Static holder for shared assets plus a synchronous loader. Load blocks on an Addressables
 * request until the asset is available, and InstantiateMaterial builds a white HGStandard material
 * from the given textures. The public fields start out null and must be assigned before any code
 * reads them.
 */
using BepInEx;
using RoR2;
using UnityEngine.Networking;
using UnityEngine;
using EntityStates.Engi.Mine;
using EntityStates;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using R2API;

namespace Tracer
{
    internal class Prefabs
    {
        internal static T Load<T>(string path)
        {
            return Addressables.LoadAssetAsync<T>(path).WaitForCompletion();
        }

        public static GameObject Crosshair;
        public static GameObject minePrefab;
        public static GameObject minePrefabAlt;
        public static GameObject muzzleflash;
        public static GameObject hiteffect;
        public static GameObject tracer;
        public static GameObject tracerModel;

        /// <summary>
        /// Creates a new material on every call; when norm is null, the normal texture slot is set
        /// to null with strength still at 1.
        /// </summary>
        public static Material InstantiateMaterial(Texture tex, Texture norm = null)
        {
            Material material = new Material(Load<Shader>("RoR2/Base/Shaders/HGStandard.shader"));
            if (material)
            {
                material.SetColor("_Color", Color.white);
                material.SetTexture("_MainTex", tex);

                material.SetFloat("_NormalStrength", 1f);
                material.SetTexture("_NormalTex", norm);

                return material;
            }
            return material;
        }

        public static Material mat;

        public static RoR2.ItemDef stopwatch;
    }
}
