/*
 * Tests each job of the game through a board scene that BoardScene builds afresh for every test,
 * after Engine.Clear has removed whatever the last test left behind. The singletons
 * (StrikerManager.ins, AudioManager.ins, Anchors.ins, TransformAnimations.ins) and the console are
 * shared statics, which is why the assembly turns off parallel test runs. Each test loads the
 * scene, moves time on through Engine.Frames or Engine.Seconds, and then checks positions,
 * velocities, audio sources or the captured console output.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A test a job of ../shared/JOBS.md, then the rules that they rest on, through the board scene.
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this initializer gives every test its own
    /// freshly built scene.
    /// </summary>
    readonly BoardScene scene = Build();
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Output is redirected for the whole process; since tests run one at a time, each test's
    /// writer holds only its own lines, such as "Level Cleared".
    /// </summary>
    public JobTests() => Console.SetOut(output);

    static BoardScene Build()
    {
        Engine.Clear();
        return BoardScene.Build();
    }

    static StrikerManager manager => StrikerManager.ins;
    static AudioManager audio => AudioManager.ins;
    static Rigidbody Body(Component c) => c.GetComponent<Rigidbody>();
    /// <summary>
    /// Relies on each played sound adding its source as the newest child of the audio manager.
    /// </summary>
    static AudioSource LastSource() => audio.transform.GetChild(audio.transform.childCount - 1).GetComponent<AudioSource>();

    static void Load()
    {
        Engine.Load();
        Engine.Frames(2);
    }

    /// <summary>
    /// The cap of 1000 frames stops a condition that never comes true from hanging the run; the
    /// assertion after the call then fails instead.
    /// </summary>
    static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 1000 && !condition(); i++)
        {
            Engine.Frames(1);
        }
    }

    /// <summary>
    /// The striker is read before shooting, because the manager no longer holds it once the shot is
    /// made. With 0.1 from the press and 0.025 a frame, 40 frames give 1.1, which is clamped to
    /// full power.
    /// </summary>
    static Striker Release(int frames)
    {
        var striker = manager.currentCutter();
        manager.IncreasePower();
        Engine.Frames(frames);
        manager.ShootStriker();
        return striker;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, was {actual}");

    [Fact]
    public void Anchors_sit_on_the_screen_edges_on_the_play_plane()
    {
        Load();
        Near(new Vector3(0, 0, 10), Anchors.ins.top.transform.position);
        Near(new Vector3(-6, 0, 0), Anchors.ins.left.transform.position);
        Near(new Vector3(0, 0, -7.5f), Anchors.ins.whiteBoundary.transform.position);
    }

    [Fact]
    public void Charging_grows_each_frame_clamped_and_a_second_press_starts_nothing()
    {
        Load();
        // One press gives 0.1. Eight frames later the power is 0.3 = 0.1 + 8 × 0.025, which shows
        // the second press neither restarted the charge nor added a second one.
        manager.IncreasePower();
        Assert.Equal(0.1f, manager.power, 3);
        Engine.Frames(4);
        manager.IncreasePower();
        Engine.Frames(4);
        Assert.Equal(0.3f, manager.power, 3);
        Engine.Frames(40);
        Assert.Equal(1f, manager.power);
        Assert.Equal(1.225f, manager.radial.fillAmount, 3);
    }

    [Fact]
    public void Release_shoots_the_striker_in_hand_and_a_release_without_one_only_resets()
    {
        Load();
        var striker = Release(40);
        // At full power the striker leaves along its forward +z at speed 50.
        Near(new Vector3(0, 0, 50), Body(striker).velocity);
        Assert.False(striker.first.enabled);
        Assert.Equal("Shoot", audio.playingList.Last().clip.name);
        Assert.Equal(0f, manager.power);

        // The hand is now empty, so this release may only reset the charge; the first striker's
        // velocity must stay unchanged.
        Release(5);
        Assert.Equal(0f, manager.radial.fillAmount);
        Near(new Vector3(0, 0, 50), Body(striker).velocity);
    }

    [Fact]
    public void Strikers_come_from_a_pool_of_ten_that_refills_when_empty()
    {
        Load();
        // Ten strikers: one in hand and 9 left waiting. After ten draws the pool has been
        // refilled, so the count is 9 again.
        Assert.Equal("Striker", manager.currentCutter().name);
        Assert.Equal(9, manager.StrikerPool.Count);

        for (int i = 0; i < 10; i++)
        {
            manager.getAnotherStriker(scene.level);
        }

        Assert.Equal(9, manager.StrikerPool.Count);
        Assert.True(manager.currentCutter().gameObject.activeSelf);
    }

    [Fact]
    public void Aim_line_runs_to_the_first_collider_ahead_then_along_the_reflection()
    {
        Load();
        var striker = manager.currentCutter();
        striker.transform.eulerAngles = new Vector3(0, 30, 0);
        Engine.Frames(1);
        var origin = striker.raycaster.transform.position;
        // A heading of 30° about y is (sin 30°, 0, cos 30°) = (0.5, 0, 0.866). The wall stands at
        // x = 6, mirroring the left anchor at -6, so the ray meets it after (6 - x) / 0.5 units.
        // The line starts at the striker itself and not at the raycaster.
        var hit = origin + new Vector3(0.5f, 0, 0.866f) * ((6 - origin.x) / 0.5f);
        Near(striker.transform.position, striker.first.GetPosition(0));
        Near(hit, striker.first.GetPosition(1));
        // The wall's normal flips the x part of the heading, and the reflected leg is drawn 3
        // units long.
        Near(hit + new Vector3(-0.5f, 0, 0.866f) * 3, striker.first.GetPosition(2));
    }

    [Fact]
    public void Bounces_mirror_the_heading_and_slow_down_but_never_below_a_tenth()
    {
        Load();
        // Moving the top wall to z = -7 puts it in the striker's path right away. The first bounce
        // turns +50 into -40, a factor of 0.8, and later bounces bottom out at 5, a tenth of 50.
        Anchors.ins.top.transform.position = new Vector3(0, 0, -7);
        var body = Body(Release(40));
        Until(() => body.velocity.z < 0);
        Near(new Vector3(0, 0, -40), body.velocity);
        Engine.Seconds(1);
        Assert.Equal(5f, body.velocity.magnitude, 2);
    }

    [Fact]
    public void A_shot_ends_after_four_seconds_and_the_next_striker_comes_to_hand()
    {
        Load();
        var striker = Release(10);
        // At 3.9 s the hand is still empty; at 4.1 s the shot has ended. The spent striker then
        // shrinks to zero within a second and is destroyed in the next one.
        Engine.Seconds(3.9f);
        Assert.Null(manager.currentCutter());
        Engine.Seconds(0.2f);
        Assert.True(Body(striker).isKinematic);
        Assert.Equal("Striker", manager.currentCutter().name);
        Engine.Seconds(1);
        Near(Vector3.zero, striker.transform.localScale);
        Engine.Seconds(1);
        // A destroyed object equals null only through the == operator, which is why this uses ==
        // and not Assert.Null.
        Assert.True(striker == null);
    }

    [Fact]
    public void A_hard_hit_cuts_a_part_loose_and_kills_the_ant()
    {
        Load();
        var ant = scene.ants[0];
        var head = ant.head;
        // At full power the head comes off, keeps moving forward faster than 5, and the ant's
        // agent stops. Within a second the head lies at y = 0, by 4.2 s its splash has faded out,
        // and by 7.1 s the head is gone.
        Release(40);
        Until(() => head.transform.parent == null);
        Assert.True(head.rgbd.velocity.z > 5);
        Assert.True(head.blood.activeSelf && !head.shadow.activeSelf && head.splash.transform.parent == null);
        Assert.True(ant.agent.isStopped);
        Engine.Seconds(1);
        Assert.Equal(0f, head.transform.position.y);
        Assert.False(ant.middle.anim.isPlaying);
        Engine.Seconds(3.2f);
        Assert.Equal(0f, head.splash.GetComponent<SpriteRenderer>().color.a);
        Assert.InRange(head.transform.localScale.x, 0.01f, 0.99f);
        Engine.Seconds(2.9f);
        Assert.True(head == null);
    }

    [Fact]
    public void A_slow_touch_cuts_nothing_and_the_tail_only_slows_the_ant()
    {
        Load();
        var ant = scene.ants[0];
        // A shot with no charging frames must leave every part attached.
        scene.Shoot(0);
        Assert.All(scene.parts, p => Assert.NotNull(p.transform.parent));

        var striker = manager.currentCutter();
        manager.IncreasePower();
        Engine.Frames(40);
        // A heading of 90° about y sends the striker along +x. It crosses from x = -3 at the
        // tail's depth less 0.6, so only the tail is struck; the ant slows to 0.2 and stays in the
        // level.
        striker.transform.position = new Vector3(-3, 0, ant.tail.transform.position.z - 0.6f);
        striker.transform.eulerAngles = new Vector3(0, 90, 0);
        manager.ShootStriker();
        Engine.Frames(10);
        Assert.Null(ant.tail.transform.parent);
        Assert.NotNull(ant.tores.transform.parent);
        Assert.Equal(0.2f, ant.agent.speed, 3);
        Assert.False(ant.agent.isStopped);
        Assert.Equal(2, scene.level.ants.Count);
    }

    [Fact]
    public void Hunting_the_last_ant_clears_the_level_once_and_fades_the_music_out()
    {
        Load();
        scene.Shoot(40);
        Assert.Empty(scene.level.ants);
        // The message is counted over all captured lines, so printing it twice would fail the
        // test.
        Assert.Single(output.ToString().Split('\n'), l => l.Trim() == "Level Cleared");
        Assert.False(audio.self.isPlaying);
    }

    [Fact]
    public void Ants_walk_to_a_waypoint_idle_two_to_four_seconds_and_walk_on()
    {
        Load();
        var ant = scene.ants[0];
        // The walk animation stops on arrival; the ant must then be within 0.2 of one of the three
        // waypoint children. The upper bound of 4.1 leaves room for the frame step.
        Until(() => !ant.middle.anim.isPlaying);
        Assert.Contains(Enumerable.Range(0, 3), i => Vector3.Distance(ant.TargetObj.GetChild(i).position, ant.transform.position) < 0.2f);
        double idle = Engine.time;
        Until(() => ant.middle.anim.isPlaying);
        Assert.InRange(Engine.time - idle, 2, 4.1);
    }

    [Fact]
    public void An_ant_without_an_agent_stays_put()
    {
        // The agent is removed before Load, so the ant's setup runs without one.
        var ant = scene.ants[0];
        ant.agent = null;
        Load();
        Engine.Seconds(5);
        Near(Vector3.zero, ant.transform.position);
    }

    [Fact]
    public void The_steered_ant_heads_for_a_sweet_and_turns_away_from_a_wall()
    {
        Load();
        var ant = scene.steeredAnt.transform;
        float before = Vector3.Distance(ant.position, scene.sweet.transform.position);
        Engine.Seconds(1);
        Assert.True(Vector3.Distance(ant.position, scene.sweet.transform.position) < before - 1);

        // With the sweet hidden, the ant must move more than 0.5 in +x within a second.
        scene.sweet.SetActive(false);
        float x = ant.position.x;
        Engine.Seconds(1);
        Assert.True(ant.position.x > x + 0.5f);
    }

    [Fact]
    public void A_black_hole_sends_the_striker_on_from_its_partner_and_ignores_other_sweets()
    {
        Load();
        // A striker put on the entry hole without being shot must stay non-kinematic, which means
        // the hole does not take it.
        var other = manager.StrikerPool[0];
        other.gameObject.SetActive(true);
        other.transform.position = scene.entryHole.transform.position;
        Engine.Frames(5);
        Assert.False(Body(other).isKinematic);
        other.gameObject.SetActive(false);

        var body = Body(Release(40));
        Until(() => body.isKinematic);
        Engine.Seconds(0.3f);
        Assert.True(body.transform.localScale.x < 0.2f);
        Until(() => !body.isKinematic);
        // The striker comes out at the exit hole still moving at (0, 0, 50), and its scale is back
        // to one 0.1 s later.
        Near(scene.exitHole.transform.position, body.transform.position);
        Near(new Vector3(0, 0, 50), body.velocity);
        Engine.Seconds(0.1f);
        Near(Vector3.one, body.transform.localScale);
    }

    [Fact]
    public void Loose_parts_stop_at_the_first_wall_they_hit()
    {
        Load();
        Release(40);
        Engine.Seconds(2);
        Assert.All(scene.parts, p => Assert.True(p.rgbd.isKinematic && p.rgbd.velocity.magnitude == 0));
    }

    [Fact]
    public void Sound_effects_play_for_one_clip_length_and_unknown_names_play_nothing()
    {
        Load();
        // 44100 samples at 44100 Hz give a one-second clip, so by 1.1 s the source has left the
        // list, and by 1.6 s it has been destroyed.
        var clip = AudioClip.Create("Beep", 44100, 1, 44100, false);
        audio.playAudio(clip, 0.5f, true);
        var source = LastSource();
        Assert.True(source.clip == clip && source.isPlaying && audio.playingList.Contains(source));
        Engine.Seconds(1.1f);
        Assert.DoesNotContain(source, audio.playingList);
        Engine.Seconds(0.5f);
        Assert.True(source == null);

        // Once the scene is muted, new sources start muted. An unknown name logs "Clip Not Found"
        // and adds no source to the list.
        audio.muteScene();
        audio.playAudio("Click", 1f);
        Assert.True(LastSource().clip == audio.click && LastSource().mute);
        int tracked = audio.playingList.Count;
        audio.playAudio("Nope", 1f);
        Assert.Contains("Clip Not Found", output.ToString());
        Assert.Equal(tracked, audio.playingList.Count);
    }

    [Fact]
    public void Background_music_fades_in_and_out()
    {
        Load();
        Engine.Seconds(1.5f);
        // Halfway through the fade, volume sits between 0.3 and 0.7; two more seconds reach the
        // end value.
        Assert.InRange(audio.self.volume, 0.3f, 0.7f);
        Engine.Seconds(2);
        Assert.Equal(1f, audio.self.volume);
        audio.stopBg();
        Engine.Seconds(1.5f);
        Assert.InRange(audio.self.volume, 0.3f, 0.7f);
        Engine.Seconds(2);
        Assert.Equal(0f, audio.self.volume);
    }

    [Fact]
    public void The_mute_button_mutes_every_tracked_source_and_swaps_the_buttons()
    {
        Load();
        audio.playAudio(audio.click, 1f, false, true);
        audio.toggleMute();
        Assert.True(audio.self.mute && audio.unmuteB.activeSelf && !audio.muteB.activeSelf);
        Assert.All(audio.playingList, s => Assert.True(s.mute));
        audio.toggleMute();
        Assert.False(audio.self.mute || audio.unmuteB.activeSelf);
        Assert.All(audio.playingList, s => Assert.False(s.mute));
        Assert.Equal(3, audio.playingList.Count);
    }

    [Fact]
    public void Tweens_start_from_the_value_that_the_delay_ends_on()
    {
        Load();
        var t = scene.sweet.transform;
        // The delay is 0.5 s, so at 0.4 s the scale is untouched. The scale is then set to 2
        // during the delay. Halfway through a linear tween from 2 to 0 the scale is 1; had the
        // tween started from the scale at the call, it would be 0.5.
        TransformAnimations.ins.scaleDownObj(t, Vector3.zero, 1, "l", 0.5f);
        Engine.Seconds(0.4f);
        Near(Vector3.one, t.localScale);
        t.localScale = new Vector3(2, 2, 2);
        Engine.Seconds(0.6f);
        Near(Vector3.one, t.localScale, 0.05f);

        var sprite = scene.ants[0].head.splash.GetComponent<SpriteRenderer>();
        // At the midpoint this curve leaves alpha between 0.2 and 0.3, where a linear fade would
        // leave 0.5; by 1.1 s it reaches 0.
        TransformAnimations.ins.changeColor(sprite, new Color(0, 0, 0, 0), 1, "eo", 0);
        Engine.Seconds(0.5f);
        Assert.InRange(sprite.color.a, 0.2f, 0.3f);
        Engine.Seconds(0.6f);
        Assert.Equal(0f, sprite.color.a);
    }
}
