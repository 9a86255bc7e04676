/*
 * Builds in code a scene of camera, wall-carrying edge anchors, audio, a striker manager with an
 * inactive sample striker, one level with two walking ants, two linked black holes, a sweet and a
 * steered ant. Build returns a BoardScene holding the references the example program reads: the
 * level, the ants (flattened into their parts), the holes, the sweet and the steered ant. Each
 * GameObject made here registers itself with the engine when constructed. The example calls Build
 * before Engine.Load, so Load wakes all these objects together. Shoot then drives one shot through
 * StrikerManager and plays frames until the next striker has aimed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The board scene that Unity would load, built in code: the scripts from src/ wired as the scene's
/// inspector sets them, with blank art (silent clips, plain sprites). The board runs from x -6 to 6
/// and z -10 to 10 on the play plane, and the striker shoots up it, along +z.
/// </summary>
public class BoardScene
{
    /// <summary>
    /// Walls go on layer 8 and the sweet on layer 9; the steered ant's masks shift 1 by these
    /// numbers, so its target mask is 512 and its obstacle mask 256.
    /// </summary>
    public const int WallsLayer = 8, SweetsLayer = 9;

    public Levels level;
    public List<AntSettings> ants = new List<AntSettings>();
    public BlackHoleSystem entryHole, exitHole;
    public GameObject sweet;
    public AntBehaviour steeredAnt;

    /// <summary>
    /// Gives four parts per ant in head, middle, tores, tail order, so two ants give eight; the
    /// example finds cut parts here by their having no parent.
    /// </summary>
    public IEnumerable<AntParts> parts => ants.SelectMany(a => new[] { a.head, a.middle, a.tores, a.tail });

    /// <summary>
    /// One channel of 22050 samples at 44100 Hz, so every clip is half a second long.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

    /// <summary>
    /// Only when box is given does the object get a Collider of that size; otherwise it has none.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 localPosition = default, Vector3? box = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // Set after parenting, so the value is an offset from the parent rather than a world
        // position.
        go.transform.localPosition = localPosition;

        if (box != null)
        {
            go.AddComponent<Collider>().size = box.Value;
        }

        return go;
    }

    /// <summary>
    /// Returns the new component, not the object, so callers reach the object through gameObject.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, Vector3 localPosition = default) where T : Component, new() =>
        Make(name, parent, localPosition).AddComponent<T>();

    /// <summary>An anchor carrying a thick "Obs" wall just outside its screen edge.</summary>
    static GameObject Anchor(string name, Vector3 outward, Vector3 size)
    {
        var anchor = Make(name);
        // The wall is a child offset one unit outward and is two units thick on that axis, so its
        // inner face sits on the anchor: the top wall spans z 0 to 2 from its anchor, and the left
        // wall spans x -2 to 0.
        var wall = Make(name + "Wall", anchor.transform, outward, size);
        wall.tag = "Obs";
        // Layer 8 puts the walls inside the steered ant's obstacle mask.
        wall.layer = WallsLayer;
        return anchor;
    }

    public static BoardScene Build()
    {
        var scene = new BoardScene();

        var cam = Add<Camera>("Main Camera", null, new Vector3(0, 20, 0));
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        cam.orthographic = true;
        // Looking straight down from 20 up, an orthographic size of 10 shows z from -10 to 10, and
        // the 0.6 aspect makes the half-width 6, so x runs from -6 to 6.
        cam.orthographicSize = 10;
        cam.aspect = 0.6f;

        var anchors = Add<Anchors>("Anchors");
        anchors.cam = cam;
        anchors.top = Anchor("Top", new Vector3(0, 0, 1), new Vector3(20, 4, 2));
        anchors.bottum = Anchor("Bottum", new Vector3(0, 0, -1), new Vector3(20, 4, 2));
        anchors.left = Anchor("Left", new Vector3(-1, 0, 0), new Vector3(2, 4, 30));
        anchors.right = Anchor("Right", new Vector3(1, 0, 0), new Vector3(2, 4, 30));
        anchors.whiteBoundary = Make("WhiteBoundary");

        var audio = Add<AudioManager>("AudioManager");
        audio.audioTemp = Add<AudioSource>("AudioTemp").gameObject;
        audio.self = audio.gameObject.AddComponent<AudioSource>();
        audio.self.clip = Clip("Music");
        audio.self.loop = true;
        audio.muteB = Make("MuteButton");
        audio.unmuteB = Make("UnmuteButton");
        audio.unmuteB.SetActive(false);
        audio.click = Clip("Click");
        audio.playingList = new List<AudioSource>();
        Add<TransformAnimations>("TransformAnimations");

        var manager = Add<StrikerManager>("StrikerManager");
        manager.pool = Make("Pool").transform;
        manager.radial = Add<Image>("Radial");
        manager.levelmanager = Add<LevelManager>("LevelManager");
        // The sample is built last, after the pool, radial image and level manager, and gets a
        // reference back to the manager.
        manager.sample = Striker(manager);

        scene.level = Add<Levels>("Level");
        scene.ants.Add(Ant("Ant1", new Vector3(0, 0, 0), scene.level));
        // With waypoints 2 apart around each ant, Ant1 walks z -2 to 2 and Ant2 z 2 to 6.
        scene.ants.Add(Ant("Ant2", new Vector3(0, 0, 4), scene.level));
        // The level keeps its own list of the same ants; antHunted removes from that list, and the
        // example prints its count.
        scene.level.ants.AddRange(scene.ants);

        scene.entryHole = Make("BlackHole", null, new Vector3(0, 0, 8.5f), new Vector3(1.5f, 2, 1.5f)).AddComponent<BlackHoleSystem>();
        scene.exitHole = Make("BlackHoleOut", null, new Vector3(4, 0, -4), new Vector3(1.5f, 2, 1.5f)).AddComponent<BlackHoleSystem>();
        scene.entryHole.outPost = scene.exitHole;
        scene.exitHole.outPost = scene.entryHole;
        // The two holes point at each other and are both triggers, so each is the other's way out.
        scene.entryHole.GetComponent<Collider>().isTrigger = scene.exitHole.GetComponent<Collider>().isTrigger = true;

        scene.sweet = Make("Sweet", null, new Vector3(-4, 0, 6), Vector3.one);
        scene.sweet.tag = "Sweet";
        scene.sweet.layer = SweetsLayer;
        // The steered ant starts at x -4, seven units below the sweet at z 6.
        scene.steeredAnt = Add<Rigidbody>("SteeredAnt", null, new Vector3(-4, 0, -1)).gameObject.AddComponent<AntBehaviour>();
        scene.steeredAnt.masksTarget = 1 << SweetsLayer;
        scene.steeredAnt.masksObstacle = 1 << WallsLayer;

        return scene;
    }

    /// <summary>The inactive sample that the pool copies, below the white boundary and facing up the board.</summary>
    static Striker Striker(StrikerManager manager)
    {
        var go = Make("Striker", null, new Vector3(0, 0, -8.5f), new Vector3(1.5f, 2, 1.5f));
        // The striker is tagged "Sweet" but keeps layer 0, so the steered ant's layer-9 target
        // mask does not pick it up.
        go.tag = "Sweet";
        go.AddComponent<Rigidbody>();

        var striker = go.AddComponent<Striker>();
        striker.manager = manager;
        striker.meshCutter = Make("MeshCutter", go.transform);
        // The raycaster sits 0.9 ahead of the striker's centre along +z, the shooting direction.
        striker.raycaster = Make("Raycaster", go.transform, new Vector3(0, 0, 0.9f));
        striker.first = Add<LineRenderer>("Line", go.transform);
        striker.reflector = Make("Reflector", go.transform);
        // Three units ahead of the reflector, and a child of it, so it turns with the reflector.
        striker.endPointLineRenderer = Make("EndPoint", striker.reflector.transform, new Vector3(0, 0, 3));
        striker.particle = Add<ParticleSystem>("Particle", go.transform);
        striker.shootSound.Add(Clip("Shoot"));
        striker.colliding.Add(Clip("Bounce"));
        // Left inactive so the sample's own scripts never wake; only copies of it take part in
        // play.
        go.SetActive(false);
        return striker;
    }

    /// <summary>An ant walking between three waypoints on the striker's path, its four parts one behind another.</summary>
    static AntSettings Ant(string name, Vector3 position, Levels level)
    {
        var ant = Add<AntSettings>(name, null, position);
        ant.lvl = level;
        ant.autoStart = true;
        ant.agent = ant.gameObject.AddComponent<NavMeshAgent>();
        ant.agent.speed = 1;
        // The waypoints' root is not parented to the ant, so the waypoints stay put while the ant
        // walks.
        ant.TargetObj = Make(name + "Waypoints", null, position).transform;

        for (int i = -1; i <= 1; i++)
        {
            // Local z values of -2, 0 and 2.
            Make("Waypoint", ant.TargetObj, new Vector3(0, 0, 2 * i));
        }

        ant.bloodParticle = Make(name + "Blood");
        ant.bloodParticle.SetActive(false);
        ant.breaking.Add(Clip("Crack"));
        ant.head = Part("AntHead", ant, 0.9f);
        ant.middle = Part("AntMiddle", ant, 0.3f);
        ant.tores = Part("AntTores", ant, -0.3f);
        // Centres are 0.6 apart and each collider is 0.5 deep, leaving a 0.1 gap between parts;
        // the head is toward +z.
        ant.tail = Part("AntTail", ant, -0.9f);
        return ant;
    }

    /// <summary>
    /// Each part is a child of its ant with a 0.5 cube collider and a fully frozen Rigidbody, so
    /// physics cannot move it while frozen.
    /// </summary>
    static AntParts Part(string name, AntSettings ant, float z)
    {
        var part = Add<AntParts>(name, ant.transform, new Vector3(0, 0, z));
        part.gameObject.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        part.antParent = ant;
        part.rgbd = part.gameObject.AddComponent<Rigidbody>();
        part.rgbd.constraints = RigidbodyConstraints.FreezeAll;
        part.anim = part.gameObject.AddComponent<Animation>();
        part.anim.Play();
        part.blood = Make("Blood", part.transform);
        part.blood.SetActive(false);
        part.shadow = Make("Shadow", part.transform);
        part.splash = Make("Splash", part.transform);
        part.splash.AddComponent<SpriteRenderer>();
        part.splash.SetActive(false);

        var stopper = part.gameObject.AddComponent<RigidbodyStopper>();
        stopper.rgbd = part.rgbd;
        stopper.hitSound = Clip("Thud");
        return part;
    }

    /// <summary>
    /// Holds the shoot button for the given frames and lets go, as the button's events do, then plays
    /// on until the next striker is in hand and has aimed. Returns the power of the shot.
    /// </summary>
    public float Shoot(int frames)
    {
        var manager = StrikerManager.ins;
        manager.IncreasePower();
        Engine.Frames(frames);
        // The power is read before ShootStriker, so the returned value is the one held at release.
        float power = manager.power;
        manager.ShootStriker();

        // This loop has no frame cap: it returns only once a striker is current again.
        while (manager.currentCutter() == null)
        {
            Engine.Frames(1);
        }

        // One more frame lets the new striker aim before the caller reads its line.
        Engine.Frames(1);
        return power;
    }
}
