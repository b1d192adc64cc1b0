/*
 * Loads an embedded Unity asset bundle and two sound banks from the assembly's manifest resources,
 * then pulls a model, portrait sprites and skill icon sprites out of the bundle into static fields
 * for other code to read. The bundle is loaded only while MainAssetBundle is still null, so a
 * repeat call reuses it, but both sound banks are read and added to SoundAPI again on every call.
 * All the sprite and model fields stay null until PopulateAssets has run, so it must be called
 * before anything reads them.
 */
using System.Reflection;
using UnityEngine;
using RoR2;
using R2API;
using System.Security;
using System.Security.Permissions;

[assembly: SecurityPermission(SecurityAction.RequestMinimum, SkipVerification = true)]
[assembly: HG.Reflection.SearchableAttribute.OptIn]
#pragma warning disable 
//ReSharper disable AssignNullToNotNullAttribute

namespace Tracer
{
    public static class Assets
    {
	    /// <summary>
	    /// Single bundle that every LoadAsset call in PopulateAssets reads from; null until the
	    /// first call loads it.
	    /// </summary>
	    public static AssetBundle MainAssetBundle = null;
	    public static GameObject pulseBombmdl = null;
        public static Texture charPortrait = null;
        public static Sprite charPortraitSkin = null;
        public static Sprite charPortraitSkinSlipstream = null;
        public static Sprite charPortraitSkinGraffiti = null;
        public static Sprite charPortraitSkinWillOWisp = null;
        public static Sprite charPortraitSkinPunk = null;
        public static Sprite iconP = null;
        public static Sprite icon1 = null;
        public static Sprite icon2 = null;
        public static Sprite icon2Alt = null;
        public static Sprite icon2AltD = null;
        public static Sprite icon3 = null;
        public static Sprite icon3Alt = null;
        public static Sprite icon4Alt = null;
        public static Sprite icon4 = null;
        public static void PopulateAssets()
        {
            if (MainAssetBundle == null)
            {
	            // Manifest resource names are the embedded file's path prefixed with the project's
	            // default namespace, so these strings must match how the files are embedded.
	            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Tracer.tracer"))
	            {
		            MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
	            }
            }

            using(var soundbankStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Tracer.Tracer.bnk"))
            {
                // The buffer is sized to the whole stream so the bank's raw bytes go to SoundAPI
                // as one array.
                byte[] array = new byte[soundbankStream.Length];
                soundbankStream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);
            }

            // The second bank is read the same way and becomes its own entry in SoundBanks.
            using(var soundbankBlinkStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Tracer.blinkR.bnk"))
            {
                byte[] array = new byte[soundbankBlinkStream.Length];
                soundbankBlinkStream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);
            }
		    
		    // Unity's LoadAsset returns null for a name not in the bundle, so a mistyped name
		    // leaves its field null without an error here.
		    pulseBombmdl = MainAssetBundle.LoadAsset<GameObject>("pulsebomb");
        // The portrait is stored in the bundle as a Sprite, and only its texture is kept because
        // charPortrait is a Texture.
        charPortrait = MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
        charPortraitSkin = MainAssetBundle.LoadAsset<Sprite>("portraitbase");
        charPortraitSkinSlipstream = MainAssetBundle.LoadAsset<Sprite>("portrait-slipstream");
        charPortraitSkinGraffiti = MainAssetBundle.LoadAsset<Sprite>("portrait-graffiti");
        charPortraitSkinWillOWisp = MainAssetBundle.LoadAsset<Sprite>("portrait-wisp");
        charPortraitSkinPunk = MainAssetBundle.LoadAsset<Sprite>("portrait-punk");
        iconP = MainAssetBundle.LoadAsset<Sprite>("PassiveIcon1");
        icon1 = MainAssetBundle.LoadAsset<Sprite>("Skill1Icon");
        icon2 = MainAssetBundle.LoadAsset<Sprite>("Skill2Icon");
        icon2Alt = MainAssetBundle.LoadAsset<Sprite>("Pulse_Rounds_Icon");
        icon2AltD = MainAssetBundle.LoadAsset<Sprite>("Melee_Icon");
        icon3 = MainAssetBundle.LoadAsset<Sprite>("Skill3Icon");
        icon3Alt = MainAssetBundle.LoadAsset<Sprite>("Skill3AltIcon");
        icon4Alt = MainAssetBundle.LoadAsset<Sprite>("Skill4AltIcon");
        icon4 = MainAssetBundle.LoadAsset<Sprite>("Skill4Icon");
        }
    }
}
