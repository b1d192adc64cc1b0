/*
 * Drives the Tracer plug-in in a simulated world and prints what it sees. It loads Tracer.dll
 * through Host and lists the content the plug-in registered. It then spawns Tracer and a level 10
 * Commando monster and works each skill by holding or pressing buttons for counted steps, at 50
 * steps a second, printing health, stock, damage and positions before and after. A second Tracer,
 * a doppelganger, achievements over two stages and every skin follow. The sections share one world
 * and run in order, so each one reads what the earlier ones left, such as the enemy's health.
 */
using System;
using System.IO;
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;

// Usage: Example [config folder]; the default is the config folder beside the program.
string config = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "config");
// LoadPlugin has to run first: it runs the plug-in's Awake and assigns the content packs, and
// every list and prefab read below comes from that.
Host.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "Tracer.dll"), config);

foreach (var survivor in ContentAddition.survivors)
    Console.WriteLine($"survivor: {Language.GetString(survivor.cachedName)} ({survivor.cachedName}), body {survivor.bodyPrefab.name}, display {survivor.displayPrefab.name}");
Console.WriteLine("bodies: " + string.Join(", ", ContentAddition.bodies.Select(b => b.name)));
foreach (var family in ContentAddition.skillFamilies)
    Console.WriteLine("skill family: " + string.Join(", ", family.variants.Select(v => $"{Language.GetString(v.skillDef.skillNameToken)} ({v.skillDef.activationState.stateType.Name} on {v.skillDef.activationStateMachineName})")));
// The first registered body prefab is read for skins, item displays and the crosshair, so these
// printouts describe the prefab, not a spawned body.
var body = ContentAddition.bodies[0];
Console.WriteLine("skins: " + string.Join(", ", body.GetComponentInChildren<ModelSkinController>().skins.Select(s => Language.GetString(s.nameToken))));
Console.WriteLine("projectiles: " + string.Join(", ", ContentAddition.projectiles.Select(p => p.name)));
Console.WriteLine("entity states: " + string.Join(", ", ContentAddition.entityStates.Select(t => t.Name)));
foreach (var master in ContentAddition.masters)
    Console.WriteLine($"doppelganger: {master.name}, body {master.GetComponent<CharacterMaster>().bodyPrefab.name}");
foreach (var unlockable in ContentAddition.unlockables)
    Console.WriteLine($"unlockable: {unlockable.cachedName}: {unlockable.getHowToUnlockString()}");
var rules = body.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
foreach (var group in rules.keyAssetRuleGroups)
    Console.WriteLine($"item display: {group.keyAsset.name} shows " + string.Join(", ", group.displayRuleGroup.rules.Select(r => $"{r.followerPrefab.name} on {r.childName}")));
var crosshair = (RectTransform)body.GetComponent<CharacterBody>()._defaultCrosshairPrefab.transform.Find("TracerCrosshairImage");
Console.WriteLine($"crosshair: {crosshair.sizeDelta.x} x {crosshair.sizeDelta.y}");

// The game: spawns Tracer and an enemy 10 m in front of her, uses each skill in turn and steps
// the world (50 steps a second).
var tracer = Host.SpawnPlayer(Vector3.zero);
var enemy = Host.SpawnEnemy(new Vector3(0, 0, 10));
var primary = tracer.skillLocator.primary;
Console.WriteLine($"spawned: {tracer.name} at {tracer.transform.position} with {tracer.healthComponent.health} health; {enemy.name} at {enemy.transform.position} with {enemy.healthComponent.health}");

float health = enemy.healthComponent.health;
int shots = BulletAttack.fired.Count;
// 70 steps with primary held are 1.4 s of fire; counting BulletAttack.fired before and after gives
// only the shots of this burst.
Host.Step(tracer, 70, 1);
Console.WriteLine($"Pulse Pistols: {BulletAttack.fired.Count - shots} shots of 2 bullets at {BulletAttack.fired.Last().damage}, enemy health {health} -> {enemy.healthComponent.health}, " +
    $"stock {primary.stock}, reload cue {(AkSoundEngine.posted.Any(p => p.name == Tracer.Sounds.Reload) ? "posted" : "not posted")}");
Host.Step(tracer, 50);
Console.WriteLine($"  one second later: stock {primary.stock}");

health = enemy.healthComponent.health;
Host.Press(tracer, 2);
var bomb = Host.StickProjectile(tracer, enemy);
Console.WriteLine($"Pulse Bomb: threw {bomb.name} at {bomb.GetComponent<RoR2.Projectile.ProjectileDamage>().damage}, stuck to {bomb.GetComponent<RoR2.Projectile.ProjectileStickOnImpact>().victim.name}");
// 60 steps, 1.2 s, give the stuck bomb time to explode, and blasts.Last() is then taken as its
// blast.
Host.Step(tracer, 60);
var blast = RoR2.Projectile.ProjectileImpactExplosion.blasts.Last();
Console.WriteLine($"  exploded within {blast.radius} for {blast.damage}: enemy health {health} -> {enemy.healthComponent.health}");

var alt = Host.SpawnPlayer(new Vector3(0, 0, 0), secondary: 1, utility: 1);
alt.inventory.GiveItem(ItemCatalog.FindItemIndex("SecondarySkillMagazine"), 2);
health = enemy.healthComponent.health;
Host.Press(alt, 2);
bomb = Host.StickProjectile(alt, enemy);
Host.Step(alt, 1);
float thrown = bomb.GetComponent<RoR2.Projectile.ProjectileDamage>().damage;
Console.WriteLine($"Ticking Bomb: threw {bomb.name} at {thrown}, stuck to {enemy.name}; secondary is now {alt.skillLocator.secondary.skillDef.skillName}");
// 100 steps are two seconds; once ticking, TickingBombController adds twice the thrown damage each
// whole second, so a bomb thrown at D reads D + 2D + 2D = 5D.
Host.Step(alt, 100);
Console.WriteLine($"  two seconds later its damage is {bomb.GetComponent<RoR2.Projectile.ProjectileDamage>().damage}");
// The second press goes to whatever skill the slot now holds; TickingBombController.Detonate adds
// its bonus in multiples of the thrown damage before exploding, so a bonus of 2 on D adds 2D.
Host.Press(alt, 2);
blast = RoR2.Projectile.ProjectileImpactExplosion.blasts.Last();
Console.WriteLine($"Detonate (2 Backup Magazines): exploded for {blast.damage}, enemy health {health} -> {enemy.healthComponent.health}; secondary is {alt.skillLocator.secondary.skillDef.skillName} again");

var start = tracer.transform.position;
Host.Press(tracer, 3);
var model = tracer.modelLocator.modelTransform.GetComponent<CharacterModel>();
// Blink's OnEnter raises invisibilityCount and its OnExit lowers it; its 0.3 s, 15 steps, end
// within the 20 steps below.
Console.WriteLine($"Blink: {(model.invisibilityCount > 0 ? "hidden" : "shown")} while blinking");
Host.Step(tracer, 20);
Console.WriteLine($"  moved {start} -> {tracer.transform.position}, {(model.invisibilityCount > 0 ? "hidden" : "shown")} again; {tracer.skillLocator.utility.stock} of 3 charges left");

start = alt.transform.position;
// 150 steps with utility held are the 3 s charge, and 30 more without it let the charged blink
// finish.
Host.Step(alt, 150, 3);
Host.Step(alt, 30);
Console.WriteLine($"Chrono Triggers: charged for 3 s, then blinked {start} -> {alt.transform.position}");
UnityEngine.Object.Destroy(alt.gameObject);

// Step only pushes buttons, so walking is set directly on the input bank: 200 steps are 4 s along
// +x.
tracer.inputBank.moveVector = new Vector3(1, 0, 0);
Host.Step(tracer, 200);
Console.WriteLine($"Recall: walking 4 s leaves {UnityEngine.Object.FindObjectsOfType<CharacterModel>().Count(m => m.name.StartsWith("TracerTrail"))} ghosts");
tracer.inputBank.moveVector = Vector3.zero;
// One step of primary spends stock and 60 damage lowers health, so the Recall printout can show
// both restored; Recall raises health only where the recorded value is higher.
Host.Step(tracer, 1, 1);
tracer.healthComponent.TakeDamage(60);
start = tracer.transform.position;
health = tracer.healthComponent.health;
Host.Press(tracer, 4);
Host.Step(tracer, 60);
Console.WriteLine($"  recalled {start} -> {tracer.transform.position}; health {health} -> {tracer.healthComponent.health}, primary stock {primary.stock}, ghosts left {UnityEngine.Object.FindObjectsOfType<CharacterModel>().Count(m => m.name.StartsWith("TracerTrail"))}");

// After the doppelganger's body is destroyed, Step(null, 1) runs a step with no input, since Step
// skips a body that tests false.
var doppelganger = UnityEngine.Object.Instantiate(ContentAddition.masters[0]).GetComponent<CharacterMaster>().SpawnBody(new Vector3(20, 0, 0), Quaternion.identity);
Host.Step(doppelganger, 10);
UnityEngine.Object.Destroy(doppelganger.gameObject);
Host.Step(null, 1);
Console.WriteLine($"Doppelganger: {ContentAddition.masters[0].name} spawned {doppelganger.name}, and removing it raised no error");

// Both stages start after OnInstall has run, with loopClearCount 0 and then 1, so the two granted
// lists can be compared.
var achievements = Host.InstallAchievements(typeof(Tracer.Tracer).Assembly);
Host.StartStage(0, SceneType.Stage);
Console.WriteLine($"Unlocks: {achievements.Count} achievements installed; before a loop granted: {string.Join(", ", RoR2.Achievements.BaseAchievement.granted)}");
Host.StartStage(1, SceneType.Stage);
Console.WriteLine($"  a looped run's stage grants: {string.Join(", ", RoR2.Achievements.BaseAchievement.granted)}");

var skins = tracer.modelLocator.modelTransform.GetComponent<ModelSkinController>();
for (int i = 0; i < skins.skins.Length; i++)
{
    // Skin 0 goes on before skin i, so each skin is applied over skin 0's state rather than over
    // the previous skin's.
    skins.ApplySkin(0);
    skins.ApplySkin(i);
    var parts = tracer.modelLocator.modelTransform.GetComponent<ChildLocator>().transformPairs.Where(p => new[] { "Decals", "Eyes", "EyeLashes", "holoparticle", "Glasses" }.Contains(p.name));
    Console.WriteLine($"Skin {Language.GetString(skins.skins[i].nameToken)}: body mesh {model.baseRendererInfos[0].renderer.GetComponent<SkinnedMeshRenderer>().sharedMesh.name}, " +
        $"hidden: {string.Join(" ", parts.Where(p => !p.transform.gameObject.activeSelf).Select(p => p.name).DefaultIfEmpty("none"))}");
}
