/*
 * Plays Tracer's skills in a simulated game and checks what they leave behind: bullets, blasts,
 * sounds, state-machine states, health, skill stock and recall ghosts. Host spawns bodies and
 * steps the world, with or without a slot's key held, and Press taps a key once. At 50 steps a
 * second, 50 steps is one second. The recorders BulletAttack.fired,
 * ProjectileImpactExplosion.blasts and AkSoundEngine.posted are static and grow across tests, so
 * checks read the last entry or filter by owner. The Game collection keeps xUnit from running
 * these tests alongside other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using Tracer;
using UnityEngine;
using Xunit;

/// <summary>
/// Each job runs from where the game starts it: Tracer spawned from the survivor's bodyPrefab, a
/// key held in her slot, the world stepped 50 times a second. Each test plays far from the others.
/// </summary>
[Collection("Game")]
public class TracerJobTests : IDisposable
{
    static int place;
    readonly List<CharacterBody> spawned = new List<CharacterBody>();
    /// <summary>
    /// place is static, and xUnit builds a new instance for each test. So the first test plays
    /// around x = 1000, the next around x = 2000, and so on.
    /// </summary>
    readonly Vector3 origin = new Vector3(1000 * ++place, 0, 0);

    /// <summary>
    /// Game.Load runs before every test, not once for the class.
    /// </summary>
    public TracerJobTests() => Game.Load();

    public void Dispose()
    {
        spawned.ForEach(b => UnityEngine.Object.Destroy(b.gameObject));
        // Destroy takes effect only on the next step, as the doppelganger test shows. This step
        // clears the bodies before the next test starts.
        Simulation.Step();
    }

    /// <summary>
    /// secondary and utility choose the slot's variant: 1 gives the ticking bomb or Chrono Trigger
    /// in the tests below. x shifts the spawn along x so two players stand apart, e.g. x: 100.
    /// </summary>
    CharacterBody Player(int secondary = 0, int utility = 0, float x = 0)
    {
        var body = Host.SpawnPlayer(origin + new Vector3(x, 0, 0), secondary, utility);
        spawned.Add(body);
        return body;
    }

    CharacterBody Enemy()
    {
        // Ten units along +z, the way Tracer faces at spawn, so her pistols hit it.
        var body = Host.SpawnEnemy(origin + new Vector3(0, 0, 10));
        spawned.Add(body);
        return body;
    }

    /// <summary>
    /// Single throws unless exactly one machine has that name, e.g. Weapon or Body.
    /// </summary>
    static EntityStateMachine Machine(CharacterBody body, string name) => body.GetComponents<EntityStateMachine>().Single(m => m.customName == name);
    /// <summary>
    /// Counts only sounds posted on this body's object, so events from earlier tests are left out.
    /// </summary>
    static int Posted(CharacterBody body, string name) => AkSoundEngine.posted.Count(p => p.name == name && p.gameObject == body.gameObject);

    [Fact]
    public void PulsePistolsFireTwoBulletsAnEntryAndReloadASecondAfterTheMagazineEmpties()
    {
        var tracer = Player();
        var enemy = Enemy();
        var primary = tracer.skillLocator.primary;
        Assert.Equal(40, primary.stock);

        // One step holding slot 1 fires one BulletAttack of two bullets, each worth 0.3 × damage ×
        // attack speed. It spends 2 of the 40 rounds.
        Host.Step(tracer, 1, 1);
        var shot = BulletAttack.fired.Last();
        Assert.Same(tracer.gameObject, shot.owner);
        Assert.Equal(2u, shot.bulletCount);
        Assert.Equal(0.3f * tracer.damage * tracer.attackSpeed, shot.damage, 3);
        Assert.Equal(enemy.maxHealth - 2 * shot.damage, enemy.healthComponent.health, 2);
        Assert.Equal(38, primary.stock);
        Assert.IsType<PulsePistols.PulsePistols>(Machine(tracer, "Weapon").state);
        // Three steps without the key return Weapon to Idle.
        Host.Step(tracer, 3);
        Assert.IsType<Idle>(Machine(tracer, "Weapon").state);

        int shots = BulletAttack.fired.Count(b => b.owner == tracer.gameObject);
        while (primary.stock > 0) Host.Step(tracer, 1, 1);
        // After the loop the magazine is empty, and ten more steps holding the key must fire
        // nothing. The count therefore stays at 40 rounds / 2 per entry = 20.
        Host.Step(tracer, 10, 1);
        Assert.Equal(20, BulletAttack.fired.Count(b => b.owner == tracer.gameObject));
        Assert.Equal(1, Posted(tracer, Sounds.Reload));
        // The magazine is still empty 40 steps (0.8 s) after those ten, and full 10 steps later.
        // So the refill lands between 50 and 60 steps (1.0 to 1.2 s) after the magazine ran out.
        Host.Step(tracer, 40);
        Assert.Equal(0, primary.stock);
        Host.Step(tracer, 10);
        Assert.Equal(40, primary.stock);
    }

    [Fact]
    public void PulseBombSticksToTheEnemyAndExplodesOnItsFuse()
    {
        var tracer = Player();
        var enemy = Enemy();
        Host.Press(tracer, 2);
        var bomb = Host.StickProjectile(tracer, enemy);
        Assert.StartsWith("TracerMinePrefab(", bomb.name);
        Assert.Equal(10 * tracer.damage, bomb.GetComponent<ProjectileDamage>().damage);
        float health = enemy.healthComponent.health;

        // The bomb is still there after 45 steps (0.9 s) and gone after 55 (1.1 s), so the fuse
        // ends inside that window. Assert.True and Assert.False use Unity's object truth test,
        // which is false once the object is destroyed.
        Host.Step(tracer, 45);
        Assert.True(bomb);
        Host.Step(tracer, 10);
        Assert.False(bomb);
        Assert.Equal(20, ProjectileImpactExplosion.blasts.Last().radius);
        Assert.Equal(health - 10 * tracer.damage, enemy.healthComponent.health, 2);
        // The one charge is spent and does not come back within these 55 steps.
        Assert.Equal(0, tracer.skillLocator.secondary.stock);
    }

    [Fact]
    public void TickingBombGrowsEverySecondAndDetonateExplodesItWithTheMagazineBonus()
    {
        var tracer = Player(secondary: 1);
        var enemy = Enemy();
        var secondary = tracer.skillLocator.secondary;
        // Two secondary magazines, which set the size of the detonate bonus checked below.
        tracer.inventory.GiveItem(ItemCatalog.FindItemIndex("SecondarySkillMagazine"), 2);
        Host.Press(tracer, 2);
        // Throwing swaps the slot to QuantumSpike.SkillDef at once.
        Assert.Same(QuantumSpike.SkillDef, secondary.skillDef);
        var bomb = Host.StickProjectile(tracer, enemy);
        Assert.StartsWith("TracerMinePrefabAlt(", bomb.name);
        float thrown = bomb.GetComponent<ProjectileDamage>().damage;
        Assert.Equal(2 * tracer.damage, thrown);
        Assert.Same(bomb, tracer.GetComponent<TickingBombController>().bomb);

        // The controller records the victim only after one step.
        Host.Step(tracer, 1);
        Assert.Same(enemy.gameObject, tracer.GetComponent<TickingBombController>().victim);
        // Removing the Contextual QuantumSpike override shows the detonate skill sitting beneath
        // it.
        secondary.UnsetSkillOverride(tracer.gameObject, QuantumSpike.SkillDef, GenericSkill.SkillOverridePriority.Contextual);
        Assert.Same(Tracer.Tracer.detonateSkillDef, secondary.skillDef);
        // One second later the bomb carries 3 × thrown. With damage 10, thrown is 20 and the bomb
        // carries 60.
        Host.Step(tracer, 50);
        Assert.Equal(3 * thrown, bomb.GetComponent<ProjectileDamage>().damage);

        float health = enemy.healthComponent.health;
        Host.Press(tracer, 2);
        Assert.False(bomb);
        // The blast is the grown damage plus 6 × thrown with two magazines. With thrown at 20 that
        // is 60 + 120 = 180, which is also the health the enemy loses.
        Assert.Equal(3 * thrown + 6 * thrown, ProjectileImpactExplosion.blasts.Last().damage);
        Assert.Equal(health - 9 * thrown, enemy.healthComponent.health, 2);
        // Detonating returns the slot to the skill named TRACER_QUANTUMSPIKE.
        Assert.Equal("TRACER_QUANTUMSPIKE", secondary.skillDef.skillName);
    }

    [Fact]
    public void BlinkZipsAlongTheMoveInputOrTheFacingHiddenWithThreeCharges()
    {
        var tracer = Player();
        var model = tracer.modelLocator.modelTransform;
        var start = tracer.transform.position;
        Host.Press(tracer, 3);
        Assert.IsType<Blink>(Machine(tracer, "Weapon").state);
        // During Blink the model is hidden and the hurtboxes are off, with each counter at 1. Both
        // counters are back to 0 within 20 steps (0.4 s).
        Assert.Equal(1, model.GetComponent<CharacterModel>().invisibilityCount);
        Assert.Equal(1, model.GetComponent<HurtBoxGroup>().hurtBoxesDeactivatorCounter);
        Host.Step(tracer, 20);
        Assert.Equal(0, model.GetComponent<CharacterModel>().invisibilityCount);
        Assert.Equal(0, model.GetComponent<HurtBoxGroup>().hurtBoxesDeactivatorCounter);
        var moved = tracer.transform.position - start;
        // With no move input she goes along her facing, +z, for 15 to 20 units.
        Assert.InRange(moved.z, 15f, 20f);
        Assert.Equal(0, moved.x, 3);

        // With move input along +x the blink follows that input instead, with no z movement.
        tracer.inputBank.moveVector = new Vector3(1, 0, 0);
        start = tracer.transform.position;
        Host.Press(tracer, 3);
        Host.Step(tracer, 20);
        tracer.inputBank.moveVector = Vector3.zero;
        moved = tracer.transform.position - start;
        Assert.Equal(0, moved.z, 3);
        Assert.InRange(moved.x, 15f, 25f);
        // The third blink spends the last of three charges, so a fourth press leaves Weapon in
        // Idle.
        Host.Press(tracer, 3);
        Host.Step(tracer, 20);
        Assert.Equal(0, tracer.skillLocator.utility.stock);
        Host.Press(tracer, 3);
        Assert.IsType<Idle>(Machine(tracer, "Weapon").state);
        // The first charge comes back between 140 and 150 steps (2.8 to 3.0 s) after that failed
        // press.
        Host.Step(tracer, 140);
        Assert.Equal(0, tracer.skillLocator.utility.stock);
        Host.Step(tracer, 10);
        Assert.Equal(1, tracer.skillLocator.utility.stock);
    }

    [Fact]
    public void ChronoTriggersChargesAndHandsOverToABlinkThatGrowsWithTheCharge()
    {
        var full = Player(utility: 1);
        var low = Player(utility: 1, x: 100);
        // Holding slot 3 for 150 steps (3 s) charges fully and ends in PartingGift. The three
        // blinkR sounds add up to 3, so the sum minus 2 equals 1.
        Host.Step(full, 150, 3);
        Assert.IsType<PartingGift>(Machine(full, "Weapon").state);
        Assert.Equal(1, Posted(full, Sounds.blinkR1) + Posted(full, Sounds.blinkR2) + Posted(full, Sounds.blinkR3) - 2);
        var start = full.transform.position;
        Host.Step(full, 1);
        // The next step hands over to Blink2. Precision 1 compares the values rounded to one
        // decimal place.
        Assert.Equal(800, Assert.IsType<Blink2>(Machine(full, "Weapon").state).speedCoefficient, 1);
        Host.Step(full, 20);
        float far = (full.transform.position - start).magnitude;

        // A 10-step (0.2 s) hold gives speed 200, against 800 when fully charged. So the two
        // distances should differ by about 800 / 200 = 4.
        Host.Step(low, 10, 3);
        start = low.transform.position;
        Host.Step(low, 1);
        Assert.Equal(200, Assert.IsType<Blink2>(Machine(low, "Weapon").state).speedCoefficient);
        Host.Step(low, 20);
        float near = (low.transform.position - start).magnitude;
        // The low charge travels about as far as a plain blink, 15 to 20 units.
        Assert.InRange(near, 15f, 20f);
        Assert.Equal(4, far / near, 1);
    }

    [Fact]
    public void RecallTakesHerBackAlongTheRecordedPathAndRestoresHealthAndAmmo()
    {
        var tracer = Player();
        var recall = tracer.GetComponent<RecallBehaviour>();
        var camera = CameraRigController.instancesList.Single(c => c.target == tracer.gameObject);
        tracer.inputBank.moveVector = new Vector3(1, 0, 0);
        // She moves 200 steps along +x, then 50 along +z. After that the trail holds 55 positions
        // and 55 ghost models.
        Host.Step(tracer, 200);
        tracer.inputBank.moveVector = new Vector3(0, 0, 1);
        Host.Step(tracer, 50);
        tracer.inputBank.moveVector = Vector3.zero;
        Assert.Equal(55, recall.positions.Count);
        Assert.Equal(55, recall.models.Count);
        var ghosts = recall.models.ToList();
        // One shot spends ammo and 60 damage lowers health, so both refills can be seen after
        // Recall. oldest is read after this step because the trail may shift during it.
        Host.Step(tracer, 1, 1);
        var oldest = recall.positions[0];
        tracer.healthComponent.TakeDamage(60);
        var start = tracer.transform.position;

        Host.Press(tracer, 4);
        // Recall runs on the Body machine, puts the camera in cutscene and first faces +z, the
        // last way she moved.
        Assert.IsType<Recall>(Machine(tracer, "Body").state);
        Assert.True(camera.isCutscene);
        Assert.Equal(new Vector3(0, 0, 1), tracer.GetComponent<CharacterDirection>().forward);
        Host.Step(tracer, 30);
        // After 30 steps she faces +x and stands, along x, between the oldest point and where she
        // started, retracing the +x leg.
        Assert.Equal(new Vector3(1, 0, 0), tracer.GetComponent<CharacterDirection>().forward);
        Assert.InRange(tracer.transform.position.x, oldest.x, start.x);
        Host.Step(tracer, 30);
        // After 60 steps (1.2 s) she is at the oldest recorded point, 12 to 16 units back in x and
        // 6 to 8 in z. Vector3 equality allows a tiny tolerance.
        Assert.Equal(oldest, tracer.transform.position);
        Assert.InRange(start.x - tracer.transform.position.x, 12f, 16f);
        Assert.InRange(start.z - tracer.transform.position.z, 6f, 8f);
        Assert.Equal(tracer.healthComponent.fullHealth, tracer.healthComponent.health);
        Assert.Equal(40, tracer.skillLocator.primary.stock);
        // Every ghost from the trail is destroyed, the camera leaves cutscene and the Body machine
        // returns to TracerMain.
        Assert.All(ghosts, g => Assert.False(g));
        Assert.False(camera.isCutscene);
        Assert.IsType<TracerMain>(Machine(tracer, "Body").state);
    }

    [Fact]
    public void RecallsGhostsFadeInAndTheConfigModesTrimTheTrail()
    {
        var tracer = Player();
        var recall = tracer.GetComponent<RecallBehaviour>();
        Host.Step(tracer, 3);
        var ghost = recall.models.Last();
        var material = ghost.GetComponent<TracerTemporaryOverlay>().materialInstance;
        // The newest ghost's renderer uses the overlay's own material instance, so reading that
        // material's alpha reads the ghost's fade.
        Assert.Same(material, ghost.GetComponent<CharacterModel>().baseRendererInfos[0].renderer.sharedMaterial);
        Host.Step(tracer, 75);
        float half = material.GetFloat("_ExternalAlpha");
        // 75 steps (1.5 s) in, the alpha is between 0.2 and 0.25.
        Assert.InRange(half, 0.2f, 0.25f);
        // With track off, 50 steps leave the alpha exactly as it was, so the fade pauses.
        recall.track = false;
        Host.Step(tracer, 50);
        Assert.Equal(half, material.GetFloat("_ExternalAlpha"));
        recall.track = true;
        Host.Step(tracer, 150);
        // With tracking back on, 150 more steps take the alpha to 0.45 and destroy both the ghost
        // and its material.
        Assert.Equal(0.45f, material.GetFloat("_ExternalAlpha"), 3);
        Assert.False(ghost);
        Assert.False(material);

        // These settings are static and shared across tests, so the finally block turns them off
        // even when an assert fails.
        Tracer.Tracer.potatoMode.Value = true;
        Tracer.Tracer.performanceMode.Value = true;
        try
        {
            Host.Step(tracer, 3);
            // With both modes on, new ghosts have no CharacterModel.
            Assert.Null(recall.models.Last().GetComponent<CharacterModel>());
            var inactive = new GameObject();
            inactive.SetActive(false);
            // Under these modes, a RecallBehaviour added to an inactive object still reports
            // maxCount 12.
            Assert.Equal(12, inactive.AddComponent<RecallBehaviour>().maxCount);
            UnityEngine.Object.DestroyImmediate(inactive);
        }
        finally
        {
            Tracer.Tracer.potatoMode.Value = false;
            Tracer.Tracer.performanceMode.Value = false;
        }
    }

    [Fact]
    public void TheDoppelgangerSpawnsATracerBodyThatCanBeRemoved()
    {
        // ContentAddition.masters must hold exactly one master. A copy of it spawns a Tracer body
        // at this test's origin.
        var master = UnityEngine.Object.Instantiate(Assert.Single(ContentAddition.masters)).GetComponent<CharacterMaster>();
        var body = master.SpawnBody(origin, Quaternion.identity);
        Assert.StartsWith("TracerBody", body.name);
        Host.Step(body, 10);
        // This body was spawned by a master rather than Host.SpawnPlayer, and after 10 steps its
        // recall camera is null.
        Assert.Null(body.GetComponent<RecallBehaviour>().camera);
        UnityEngine.Object.Destroy(body.gameObject);
        // Stepping after Destroy must not throw, and the body reads as destroyed afterwards.
        Assert.Null(Record.Exception(() => Simulation.Step()));
        Assert.False(body);
    }

    [Fact]
    public void TheCharacterUnlockNeedsALoopedRunsStageAndTheOthersLookUpTracer()
    {
        var achievements = Host.InstallAchievements(typeof(Tracer.Tracer).Assembly);
        const string character = "ACHIEVEMENT_TRACER_CHARACTER_UNLOCKABLE_ID";
        // StartStage(0, Stage) and StartStage(1, Intermission) grant nothing, while StartStage(1,
        // Stage) grants the character unlock.
        Host.StartStage(0, SceneType.Stage);
        Assert.DoesNotContain(character, RoR2.Achievements.BaseAchievement.granted);
        Host.StartStage(1, SceneType.Intermission);
        Assert.DoesNotContain(character, RoR2.Achievements.BaseAchievement.granted);
        Host.StartStage(1, SceneType.Stage);
        Assert.Contains(character, RoR2.Achievements.BaseAchievement.granted);
        // After OnUninstall and clearing granted, the same stage grants nothing at all.
        achievements.ForEach(a => a.OnUninstall());
        RoR2.Achievements.BaseAchievement.granted.Clear();
        Host.StartStage(1, SceneType.Stage);
        Assert.Empty(RoR2.Achievements.BaseAchievement.granted);
        var tracer = BodyCatalog.FindBodyIndex("TracerBody");
        Assert.NotEqual(BodyIndex.None, tracer);
        // Every other achievement looks up TracerBody, which must exist in BodyCatalog.
        Assert.All(achievements.Where(a => a.unlockableIdentifier != character), a => Assert.Equal(tracer, a.LookUpRequiredBodyIndex()));
    }

    [Fact]
    public void EachSkinGivesItsOwnMaterialsMeshesAndShownParts()
    {
        var tracer = Player();
        var model = tracer.modelLocator.modelTransform;
        var skins = model.GetComponent<ModelSkinController>();
        var locator = model.GetComponent<ChildLocator>();
        // Lists the parts each skin hides, joined with spaces in the order of parts below. A skin
        // name missing from this table throws.
        var hidden = new Dictionary<string, string>
        {
            ["TRACERBODY_DEFAULT_SKIN_NAME"] = "", ["TRACERBODY_GRAFFITI_SKIN_NAME"] = "",
            ["TRACERBODY_PUNK_SKIN_NAME"] = "Decals Eyes EyeLashes Glasses", ["TRACERBODY_SLIPSTREAM_SKIN_NAME"] = "Decals holoparticle",
            ["TRACERBODY_WILLOWISP_SKIN_NAME"] = "holoparticle Glasses",
        };
        var materials = new HashSet<Material>();
        for (int i = 0; i < skins.skins.Length; i++)
        {
            // The default skin is applied first, so each skin starts from the default state rather
            // than from the previous skin.
            skins.ApplySkin(0);
            skins.ApplySkin(i);
            var body = locator.FindChild("Body").GetComponent<SkinnedMeshRenderer>();
            materials.Add(body.sharedMaterial);
            Assert.Same(skins.skins[i].rendererInfos[0].defaultMaterial, body.sharedMaterial);
            // Skin 0 keeps the mesh named Body, and every other skin shows its first mesh
            // replacement.
            Assert.Equal(i == 0 ? "Body" : skins.skins[i].meshReplacements[0].mesh.name, body.sharedMesh.name);
            var parts = new[] { "Decals", "Eyes", "EyeLashes", "holoparticle", "Hair", "Glasses", "GunR", "GunL" };
            Assert.Equal(hidden[skins.skins[i].nameToken], string.Join(" ", parts.Where(p => !locator.FindChild(p).gameObject.activeSelf)));
        }
        // Five distinct body materials across the skins.
        Assert.Equal(5, materials.Count);
    }

    [Fact]
    public void ItemDisplaysShowEachItemOfTheClonedBody()
    {
        var commando = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
        var tracer = ContentAddition.bodies[0].GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
        // Tracer's rule set is a separate object from Commando's. Yet Assert.Equal compares the
        // two sequences in order, so each group's key asset and first follower prefab must match.
        Assert.NotSame(commando, tracer);
        Assert.Equal(commando.keyAssetRuleGroups.Select(g => (g.keyAsset, g.displayRuleGroup.rules[0].followerPrefab)),
            tracer.keyAssetRuleGroups.Select(g => (g.keyAsset, g.displayRuleGroup.rules[0].followerPrefab)));
    }
}
