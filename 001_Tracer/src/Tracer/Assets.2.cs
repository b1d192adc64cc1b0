/*
 * Loads the mod's embedded resources into static fields: an asset bundle read from the executing
 * assembly's manifest resources, two sound banks handed to R2API's SoundAPI, and a model,
 * portraits and skill icons taken from that bundle. PopulateAssets has to run before any code
 * reads these fields, since they stay null until it does.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using RoR2;
using R2API;
using EntityStates;
using System.Security;
using System.Security.Permissions;
using UnityEngine.Networking;

[assembly: SecurityPermission(SecurityAction.RequestMinimum, SkipVerification = true)]
[assembly: HG.Reflection.SearchableAttribute.OptIn]
#pragma warning disable 
//ReSharper disable AssignNullToNotNullAttribute

namespace Tracer {
    public static class Assets
    {
        // the assetbundle variable
        public static AssetBundle MainAssetBundle = null;

        public static GameObject pulseBombmdl;

        /// <summary>
        /// Held as a Texture rather than a Sprite; the skin portraits below stay Sprites.
        /// </summary>
        public static Texture charPortrait;
        public static Sprite charPortraitSkin;
        public static Sprite charPortraitSkinSlipstream;
        public static Sprite charPortraitSkinGraffiti;
        public static Sprite charPortraitSkinWillOWisp;
        public static Sprite charPortraitSkinPunk;

        public static Sprite iconP;
        public static Sprite icon1;
        public static Sprite icon2;
        public static Sprite icon2Alt;
        public static Sprite icon2AltD;
        public static Sprite icon3;
        public static Sprite icon3Alt;
        public static Sprite icon4;

        public static void PopulateAssets()
        {
            // The bundle is loaded only while the field is still null, so a second call reuses it;
            // the sound bank steps below have no such guard and run on each call.
            if (MainAssetBundle == null)
            {
                using (var assetStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Tracer.tracer"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }
            using (System.IO.Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Tracer.Tracer.bnk"))
            {
                // The buffer is sized to the whole resource stream, and the full array is passed
                // to SoundBanks.Add.
                byte[] array = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);
            }
            using (System.IO.Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Tracer.blinkR.bnk"))
            {
                byte[] array = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);
            }

            // Every load from here on reads MainAssetBundle, so it must be set by the block above;
            // Unity's LoadAsset returns null when no asset of that name and type is in the bundle.
            pulseBombmdl = MainAssetBundle.LoadAsset<GameObject>("pulsebomb");

            // Only the texture behind the loaded sprite is kept.
            charPortrait = MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            charPortraitSkin = MainAssetBundle.LoadAsset<Sprite>("portraitbase");
            charPortraitSkinSlipstream = MainAssetBundle.LoadAsset<Sprite>("portrait-slipstream");
            charPortraitSkinGraffiti = MainAssetBundle.LoadAsset<Sprite>("portrait-graffiti");
            charPortraitSkinWillOWisp = MainAssetBundle.LoadAsset<Sprite>("portrait-wisp");
            charPortraitSkinPunk = MainAssetBundle.LoadAsset<Sprite>("portrait-punk");

            // Each skill slot's icon is loaded by its asset name in the bundle.
            iconP = MainAssetBundle.LoadAsset<Sprite>("PassiveIcon1");
            icon1 = MainAssetBundle.LoadAsset<Sprite>("Skill1Icon");
            icon2 = MainAssetBundle.LoadAsset<Sprite>("Skill2Icon");
            icon2Alt = MainAssetBundle.LoadAsset<Sprite>("Pulse_Rounds_Icon");
            icon2AltD = MainAssetBundle.LoadAsset<Sprite>("Melee_Icon");
            icon3 = MainAssetBundle.LoadAsset<Sprite>("Skill3Icon");
            icon3Alt = MainAssetBundle.LoadAsset<Sprite>("Skill3AltIcon");
            icon4 = MainAssetBundle.LoadAsset<Sprite>("Skill4Icon");
        }
    }
}
