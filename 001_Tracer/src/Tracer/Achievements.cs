/*
 * Creates three unlockable definitions and ties each one to an achievement class through a
 * RegisterAchievement attribute that names the same id string NewUnlockable builds.
 * RegisterUnlockables has to run so that UnlockableDefs exist under those ids. The achievement
 * classes then watch game events and call Grant when their condition is met. The character unlock
 * checks every stage start, the special unlock listens to Tracer.onTimeReduced only while the
 * required body is met, and the mastery unlock only supplies the body and leaves the win check to
 * its base class.
 */
using R2API;
using RoR2;
using RoR2.Achievements;
using System;
using System.Text;
using UnityEngine;

namespace Tracer
{
    public static class Achievements
    {
        /// <summary>
        /// Assigned by RegisterUnlockables and null until it runs; the same holds for the other two
        /// fields.
        /// </summary>
        internal static UnlockableDef characterUnlock;
        internal static UnlockableDef masteryUnlock;

        internal static UnlockableDef specialUnlock;

        /// <summary>
        /// Each identifier passed here (CHARACTER, MASTERY, SPECIAL) becomes
        /// ACHIEVEMENT_TRACER_&lt;id&gt;_UNLOCKABLE_ID, which must equal the second argument of the
        /// matching RegisterAchievement attribute below.
        /// </summary>
        public static void RegisterUnlockables()
        {
            //The token is the identifier used by Unlockables
            characterUnlock = NewUnlockable<SurvivorUnlockable>("CHARACTER", Assets.MainAssetBundle.LoadAsset<Sprite>("portrait2"), "Slipstream", "Use the Primordial Teleporter to loop back to the first stage."); //Loop once
            masteryUnlock = NewUnlockable<MasteryUnlockable>("MASTERY", Assets.charPortraitSkinSlipstream, "Tracer: Mastery", "As Tracer, beat the game or obliterate on Monsoon."); //Beat game/Obliterate as Tracer
            specialUnlock = NewUnlockable<SpecialUnlockable>("SPECIAL", Assets.icon4Alt, "Tracer: Back to the Past", "As Tracer, reverse the time back to 0 with the Strange Stopwatch."); //Reduce Time to zero with the stopwatch
        }

        /// <summary>
        /// The function that actually registers our Unlockable
        /// </summary>
        /// <typeparam name="T">The Base Achievement class that the Unlockable will be linked to</typeparam>
        /// <param name="AchievementIdentifier">A unique string idenfitier for your unlockable</param>
        /// <param name="Icon">The achievement icon used on the HUD</param>
        /// <param name="Title">The title of your achievement</param>
        /// <param name="Description">A description of how the player obtains the achievement</param>
        private static UnlockableDef NewUnlockable<T>(string AchievementIdentifier, Sprite Icon, string Title, string Description) where T : BaseAchievement
        {
            string token = "ACHIEVEMENT_TRACER_";  // These *_UNLOCKABLE_* tokens are required if you want your Unlockables available in-game
            UnlockableDef unlockable = ScriptableObject.CreateInstance<UnlockableDef>();
            // For identifier SPECIAL these are ACHIEVEMENT_TRACER_SPECIAL_NAME and
            // ACHIEVEMENT_TRACER_SPECIAL_DESCRIPTION, added to LanguageAPI before any lookup uses
            // them.
            string langName = token + AchievementIdentifier + "_NAME";
            string langDesc = token + AchievementIdentifier + "_DESCRIPTION";
            LanguageAPI.Add(langName, Title);
            LanguageAPI.Add(langDesc, Description);
            // The text is looked up on each call rather than once, and the same string serves both
            // as the how-to-unlock text and as the unlocked message.
            string getDescString() { return Language.GetStringFormatted("UNLOCKED_FORMAT", Language.GetString(langName), Language.GetString(langDesc)); }
            // Example: MASTERY yields ACHIEVEMENT_TRACER_MASTERY_UNLOCKABLE_ID, the id named by
            // the MasteryUnlockable attribute.
            unlockable.cachedName = token + AchievementIdentifier + "_UNLOCKABLE_ID";
            unlockable.getHowToUnlockString = getDescString;
            unlockable.getUnlockedString = getDescString;
            unlockable.achievementIcon = Icon;
            unlockable.sortScore = 200;
            unlockable.hidden = false;
            // The def is handed to R2API's ContentAddition, and the same reference is returned for
            // the fields above.
            ContentAddition.AddUnlockableDef(unlockable);
            return unlockable;
        }

        /// <summary>
        /// Grants the character the first time a qualifying stage starts after at least one loop
        /// has been cleared.
        /// </summary>
        [RegisterAchievement("TRACER_CHARACTER", "ACHIEVEMENT_TRACER_CHARACTER_UNLOCKABLE_ID", null, null)]
        public class SurvivorUnlockable : BaseAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                // OnUninstall removes this subscription again.
                Stage.onStageStartGlobal += Stage_onStageStartGlobal;
            }

            private void Stage_onStageStartGlobal(Stage stage)
            {
                // The exact type comparison excludes any subclass of Run, so derived run types
                // never grant this.
                if (Run.instance && Run.instance.GetType() == typeof(Run))
                {
                    // loopClearCount above zero means at least one loop has been completed in this
                    // run.
                    if (Run.instance.loopClearCount > 0)
                    {
                        SceneDef sceneDef = SceneCatalog.GetSceneDefForCurrentScene();
                        // Only regular, non-final stages count, so other scene types reached after
                        // looping do not grant.
                        if (sceneDef && sceneDef.sceneType == SceneType.Stage && !sceneDef.isFinalStage)
                        {
                            Grant();
                        }
                    }
                }
            }

            public override void OnUninstall()
            {
                Stage.onStageStartGlobal -= Stage_onStageStartGlobal;
                base.OnUninstall();
            }
        }

        /// <summary>
        /// The attribute's last argument names the server-side achievement type paired with this
        /// one.
        /// </summary>
        [RegisterAchievement("TRACER_SPECIAL", "ACHIEVEMENT_TRACER_SPECIAL_UNLOCKABLE_ID", null, typeof(ReduceTimeToZeroServerAchievement))]
        public class SpecialUnlockable : BaseAchievement
        {
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("TracerBody");
            }

            public override void OnInstall()
            {
                base.OnInstall();
            }

            /// <summary>
            /// The subscription exists only while the TracerBody requirement is met and is removed
            /// in OnBodyRequirementBroken, so other survivors cannot trigger the grant.
            /// </summary>
            public override void OnBodyRequirementMet()
            {
                base.OnBodyRequirementMet();
                Tracer.onTimeReduced += Tracer_onTimeReduced;
            }

            private void Tracer_onTimeReduced(float currentTime)
            {
                // Exact equality is used: only an event that reports precisely 0 grants the
                // unlock.
                if (currentTime == 0)
                {
                    Grant();
                }
            }

            public override void OnBodyRequirementBroken()
            {
                Tracer.onTimeReduced -= Tracer_onTimeReduced;
                base.OnBodyRequirementBroken();
            }

            private class ReduceTimeToZeroServerAchievement : BaseServerAchievement
            {
                public override void OnUninstall()
                {
                    base.OnUninstall();
                }
            }
        }

        [RegisterAchievement("TRACER_MASTERY", "ACHIEVEMENT_TRACER_MASTERY_UNLOCKABLE_ID", null, null)]
        public class MasteryUnlockable : BasePerSurvivorClearGameMonsoonAchievement
        {
            /// <summary>
            /// Supplies the body whose game clears the base class counts toward this unlock.
            /// </summary>
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("TracerBody");
            }
        }
    }
}
