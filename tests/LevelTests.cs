/*
 * Checks the level scene's other pieces: the line-width slider and its saved pref, the rotate
 * buttons and spin, building a level from a level string, the ball's start and the following
 * camera, and the bouncer, gravity zone, press button and moving parts. Each test starts the scene
 * with Play.Start. Its optional before callback runs after the scene is built but before the first
 * steps, so prefs and statics set there are what start-up reads. Frames then advance through
 * Engine.Step, and the test reads back positions, components and prefs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    [Fact]
    public void TheSliderSetsTheLineWidthPreviewAndPrefAndTheNextStartReadsItBack()
    {
        Play.Start();
        Play.Get<Slider>("Slider").value = 0.75f;
        // Setting the value is followed by an explicit call to the handler, which sets both
        // widths, the preview height and the pref.
        Play.Get<ChangeLineWidth>("LineWidth").ValueChangeCheck();

        DrawingManager manager = Play.Get<DrawingManager>("DrawingManager");
        Assert.Equal(0.30025f, manager.widthStart, 4);
        Assert.Equal(0.30025f, manager.widthEnd, 4);
        Assert.Equal(40f, Play.Get<RectTransform>("LinePreview").sizeDelta.y, 3);
        Assert.Equal(0.30025f, PlayerPrefs.GetFloat("line_width"), 4);

        // The pref is written in the before callback, so the fresh start reads 0.5 into the
        // manager and the slider.
        Play.Start(null, () => PlayerPrefs.SetFloat("line_width", 0.5f));
        Assert.Equal(0.5f, Play.Get<DrawingManager>("DrawingManager").widthStart);
        Assert.Equal(1.4981f, Play.Get<Slider>("Slider").value, 3);
    }

    [Fact]
    public void RotateButtonsSpinTheObjectsAndStopDrawingWhileHeld()
    {
        Play.Start();
        Transform spinner = Play.Find("Spinner").transform;
        Play.Get<RotateObjects1>("RotateLeft").OnPointerDown(new PointerEventData());
        // Draw takes four steps, three presses and the release. No stroke is made while the button
        // is held, and 8° after four steps fits 2° per step.
        Play.Draw(0, 0, 1, 0, 2, 0);
        Assert.Null(Play.Find("Drawing0"));
        Assert.Equal(8f, spinner.eulerAngles.z, 2);

        Play.Get<RotateObjects1>("RotateLeft").OnPointerUp(new PointerEventData());
        Play.Get<RotateObjects1>("RotateRight").OnPointerDown(new PointerEventData());
        Engine.Step(2);
        // Two steps the other way bring 8° back to 4°.
        Assert.Equal(4f, spinner.eulerAngles.z, 2);
        Play.Get<RotateObjects1>("RotateRight").OnPointerUp(new PointerEventData());
        // Once the button is released the spinner holds still and drawing works again.
        Engine.Step(2);
        Assert.Equal(4f, spinner.eulerAngles.z, 2);
        Assert.False(Play.Get<AlwaysSpin>("Spinner").enabled);
        Play.Draw(0, 0, 1, 0, 2, 0);
        Assert.NotNull(Play.Find("Drawing0"));

        // The other rotate button turns the continuous spin back on.
        Play.Get<RotateObjects>("Rotate").OnPointerDown(new PointerEventData());
        Assert.True(Play.Get<AlwaysSpin>("Spinner").enabled);
    }

    [Fact]
    public void AStopTweenSlowsTheSpinAndEndsItSquare()
    {
        Play.Start();
        AlwaysSpin spin = Play.Get<AlwaysSpin>("Spinner");
        spin.enabled = true;
        spin.leftSpin = true;
        spin.rightSpin = false;
        spin.transform.eulerAngles = new Vector3(0, 0, 160);
        spin.stopSpin = true;

        Engine.Step(30);

        Assert.Equal(0f, spin.speed);
        // The tweened stop from 160° lands near 180° with zero speed. Five steps later the iTween
        // component is gone and the angle holds.
        Assert.InRange(spin.transform.eulerAngles.z, 179f, 181f);
        Engine.Step(5);
        Assert.Null(spin.GetComponent<iTween>());
        Assert.InRange(spin.transform.eulerAngles.z, 179f, 181f);
    }

    [Fact]
    public void TheLevelStringPlacesBlocksAndSizesBordersBackgroundAndCamera()
    {
        // The string is stored under LEVEL_ID before the first steps, and the key is gone once
        // start-up has used it.
        Play.Start("0:1-3:2-N:1-*");

        Assert.Equal(new Vector3(0, 0), Play.Find("Block10(Clone)").transform.position);
        Assert.Equal(new Vector3(10, 0), Play.Find("Block6(Clone)").transform.position);
        Assert.Equal(new Vector3(13, 0), Play.Find("Block8(Clone)").transform.position);
        // The path lookup shows the blocks are placed under the Level object.
        Assert.Equal(new Vector3(10, 0), GameObject.Find("Level/Block6(Clone)").transform.position);
        Assert.Equal(19f, Play.Get<CameraFollow>("Main Camera").maxX);
        Assert.Equal(18.94f, Play.Find("BorderRight").transform.localPosition.x, 3);
        Assert.Equal(19.12f, Play.Find("BorderTop").transform.localScale.x, 3);
        Assert.Equal(new Vector2(27, 5), Play.Get<BoxCollider2D>("BorderBottomCollider").size);
        Assert.Equal(new Vector3(9.5f, -8.5f), Play.Find("BorderBottomCollider").transform.localPosition);
        Assert.Equal(24f, Play.Find("BorderRightCollider").transform.localPosition.x);
        Assert.Equal(2f, Play.Find("Background").transform.localScale.x);
        Assert.Equal(new Vector2(4, 1), Play.Get<MeshRenderer>("BackgroundQuad").material.mainTextureScale);
        Assert.False(PlayerPrefs.HasKey(ProceduralLevel.LEVEL_ID));
    }

    [Fact]
    public void WithoutACustomLevelTheSceneOwnIsUsedAndWithNoneLevel1Loads()
    {
        Play.Start();
        // The scene's own layout gives a camera limit of 24.
        Assert.Equal(24f, Play.Get<CameraFollow>("Main Camera").maxX);

        Play.Start(null, () =>
        {
            // An empty id with active scene 5 makes start-up switch to the level scene and place
            // no blocks.
            Play.Get<ProceduralLevel>("Level").levelId = string.Empty;
            SceneManager.active = 5;
        });
        Assert.Equal(LevelScene.Index, SceneManager.GetActiveScene().buildIndex);
        Assert.Null(GameObject.Find("Block10(Clone)"));
    }

    [Fact]
    public void TheBallGoesToTheStartPositionWithItsGravityColourAndTheCameraFollowsWithinBounds()
    {
        Play.Start();
        GameObject ball = Play.Find("TheBall");
        Assert.Equal(new Vector3(0, 2), ball.transform.position);
        Assert.Equal("ToBlueBall", ball.GetComponent<Animator>().state);
        Transform camera = Play.Find("Main Camera").transform;
        Assert.Equal(new Vector3(0, 0), camera.position);

        ball.transform.position = new Vector3(7, -3);
        Engine.Step();
        // The camera takes the ball's x and keeps y at 0.
        Assert.Equal(new Vector3(7, 0), camera.position);
        ball.transform.position = new Vector3(40, 0);
        Engine.Step();
        // At x = 40 the camera stops at maxX, 24.
        Assert.Equal(new Vector3(24, 0), camera.position);
    }

    [Fact]
    public void LevelPiecesActOnTheBall()
    {
        Play.Start();
        GameObject ball = Play.Find("TheBall");
        Play.Find("Bouncer").transform.eulerAngles = new Vector3(0, 0, 90);
        ball.GetComponent<Rigidbody2D>().mass = 2;
        // Rotated 90° and hitting a ball of mass 2, the bouncer sends the ball left at 5 and plays
        // its clip on a temporary audio object.
        Play.Find("Bouncer").SendMessage("OnCollisionEnter2D", new Collision2D(ball));
        Assert.Equal(-5f, ball.GetComponent<Rigidbody2D>().velocity.x, 3);
        Assert.Equal("boing", GameObject.Find("TempAudio").GetComponent<AudioSource>().clip.name);

        Play.Find("GravityZone").SendMessage("OnTriggerEnter2D", Play.Get<CircleCollider2D>("MousePointer"));
        // The ball is set red after the pointer's entry, so the blue state checked next comes from
        // the ball entering.
        ball.GetComponent<Animator>().Play("ToRedBall");
        Play.Find("GravityZone").SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
        Assert.Equal("ToBlueBall", ball.GetComponent<Animator>().state);

        Play.Find("PressButton").SendMessage("OnTriggerEnter2D", Play.Get<CircleCollider2D>("MousePointer"));
        Assert.True(Play.Find("Door").activeSelf);
        // The pointer leaves the door in place; the ball hides the door and the button and plays a
        // one-shot sound.
        Play.Find("PressButton").SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
        Assert.False(Play.Find("Door").activeSelf);
        Assert.False(Play.Find("PressButton").activeSelf);
        Assert.NotNull(GameObject.Find("One shot audio"));
    }

    [Fact]
    public void MovingPiecesTurnAndTheSwitcherFlipsEveryFourSeconds()
    {
        Play.Start();
        Transform press = Play.Find("Press").transform;
        Rigidbody2D switcher = Play.Get<Rigidbody2D>("GravityBlock");
        Assert.Equal(1f, switcher.gravityScale);
        // The platform (speed 5) turns at -5; the press goes right to -2 and back, resets and waits 4 s.
        Engine.Step(60);
        // After 60 steps the platform is heading right again.
        Assert.False(Play.Get<BounceHorizontal>("Platform").goingLeft);
        Assert.InRange(press.localPosition.x, -6f, -2f);
        Engine.Step(40);
        // After 100 steps the press is back and reset to -6.35.
        Assert.Equal(-6.35f, press.localPosition.x, 3);
        Engine.Step(150);
        // It waits through 150 more steps, by which time the switcher has flipped gravity to -1.
        Assert.Equal(-6.35f, press.localPosition.x, 3);
        Assert.Equal(-1f, switcher.gravityScale);
        Engine.Step(50);
        // Fifty steps later it is moving again, and after 500 steps in all gravity is back to 1.
        Assert.True(press.localPosition.x > -6.3f);
        Engine.Step(200);
        Assert.Equal(1f, switcher.gravityScale);
    }
}
