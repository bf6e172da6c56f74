/*
 * Builds the game scene once in this process through an xunit class fixture, then drives it frame
 * by frame with simulated mouse and key input and inspects component state directly. All tests
 * share one scene, so selection, settings and game state carry from one test to the next. Most
 * tests therefore run 30 frames first and restore what they change. The tests that save a level
 * reset the server in a finally block, and the writer test restores the culture before it asserts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Xunit;

/// <summary>
/// The game scene, built once in this process as the player builds it, its level loaded from the
/// level server stand-in.
/// </summary>
public class GameScene
{
    /// <summary>
    /// xunit builds this once for all SceneTests. The three frames let the freshly built scene run
    /// before any test.
    /// </summary>
    public GameScene()
    {
        Player.BuildGameScene();
        Frames(3);
    }

    public static void Frames(int inCount)
    {
        for (int i = 0; i < inCount; i++)
            Engine.RunFrame();
    }

    /// <summary>
    /// A click takes two frames: the button is held for one frame, then released for one.
    /// </summary>
    public static void Click(float inX, float inY)
    {
        Input.mousePosition = new Vector3(inX, inY, 0);
        Input.SetMouseButton(true);
        Frames(1);
        Input.SetMouseButton(false);
        Frames(1);
    }
}

public class SceneTests : IClassFixture<GameScene>
{
    /// <summary>
    /// Places the camera at z -1000 with near and far planes of 5 and 20000 and a field of view of
    /// 60. SaveGame uses it when the game is saved.
    /// </summary>
    static readonly CameraPackage LevelCamera = new CameraPackage(new Vector3(0, 0, -1000), Vector3.zero, new Vector2(5, 20000), 60);

    [Fact]
    public void CameraClickHandlerReportsPressesQuickSecondPressesAndReleases()
    {
        CameraClickHandler handler = Camera.main.GetComponent<CameraClickHandler>();
        List<string> events = new List<string>();
        CameraClickHandler.MouseDelegate clicked = (pos, world, ray) => events.Add("click"), doubled = (pos, world, ray) => events.Add("double"), released = (pos, world, ray) => events.Add("release");
        // These handlers are removed before the asserts, so later tests do not append to this
        // list.
        handler.MouseClicked += clicked;
        handler.MouseDoubleClicked += doubled;
        handler.MouseReleased += released;

        // The gap keeps this press from being paired with any earlier click.
        GameScene.Frames(30);
        Input.mousePosition = new Vector3(900, 100, 0);
        Input.SetMouseButton(true);
        GameScene.Frames(1);
        Assert.True(handler.mMouseDown);
        // The cursor's world point lies on the near plane, right under the cursor.
        Vector3 under_cursor = Camera.main.WorldToScreenPoint(handler.mCursorWorldPos);
        // The camera is at z -1000 and the near plane is at 5, so the cursor's point has z -995.
        Assert.Equal(-995, handler.mCursorWorldPos.z, 2);
        Assert.Equal(900, under_cursor.x, 1);
        Assert.Equal(100, under_cursor.y, 1);
        Assert.Equal(new Vector3(0, 0, -1000), handler.mCameraPos);
        Assert.Equal(handler.mCursorWorldPos, handler.mCamRay.origin);

        Input.SetMouseButton(false);
        GameScene.Frames(1);
        Assert.False(handler.mMouseDown);
        GameScene.Click(900, 100);
        GameScene.Frames(30);
        GameScene.Click(900, 100);
        // Unsubscribing before the assert means a failure still leaves the handler clean for later
        // tests.
        handler.MouseClicked -= clicked;
        handler.MouseDoubleClicked -= doubled;
        handler.MouseReleased -= released;

        // The trace runs press then release, then a click one frame after the release (seen as a
        // double), then a click 30 frames later (seen as a single).
        Assert.Equal(new[] { "click", "release", "click", "double", "release", "click", "release" }, events);
    }

    [Fact]
    public void ClicksPickJunctionsCurvesInSingleLineModeOrNothing()
    {
        SelectionManager selection = SelectionManager.Instance;
        UIElements ui = GameObject.Find("Game").GetComponent<UIElements>();
        GameScene.Frames(30);

        // 312 184 is the junction of point 10. The first click selects it, and a second click on
        // the same junction makes it the target too.
        GameScene.Click(312, 184);
        Assert.Equal(SelectionManager.SelectedObject.JUNCTION, selection.mCurrentSelectedObject);
        Assert.Equal(10u, selection.mSelectedJunction.GetComponent<JunctionState>().mBoundPoint.mNumber);
        Assert.Null(selection.mTargetJunction);
        GameScene.Click(312, 184);
        Assert.Same(selection.mSelectedJunction, selection.mTargetJunction);

        // The game state takes the setting in the frame after it changes.
        ui.EditInidividualCurves = false;
        GameScene.Frames(30);
        // 412 484 lies on curve_0, between its selectors at 379 484 and 445 484.
        GameScene.Click(412, 484);
        Assert.Equal(SelectionManager.SelectedObject.NONE, selection.mCurrentSelectedObject);
        ui.EditInidividualCurves = true;
        GameScene.Frames(1);
        GameScene.Click(412, 484);
        Assert.Equal(SelectionManager.SelectedObject.CURVE, selection.mCurrentSelectedObject);
        Assert.Equal("curve_0", selection.mSelectedVectorLine.name);

        // A click on empty space clears the selection. The setting is then left off for later
        // tests.
        GameScene.Click(900, 100);
        ui.EditInidividualCurves = false;
        Assert.Equal(SelectionManager.SelectedObject.NONE, selection.mCurrentSelectedObject);
    }

    [Fact]
    public void TheLogoOpensSettingsWhoseValuesReachTheGameState()
    {
        GameScene.Frames(30);
        Assert.DoesNotContain(Engine.mShown, shown => shown.EndsWith(" Curviness"));
        // The logo at 924 718 opens the settings, and clicking it again closes them.
        GameScene.Click(924, 718);
        Assert.Contains(Engine.mShown, shown => shown.EndsWith(" Curviness"));

        // Presses at x 50 and then x 295 on the row at y 680 must leave the curviness at 250, give
        // or take 1.
        GameScene.Click(50, 680);
        GameScene.Click(295, 680);
        Assert.Equal(250, GlobalGameState.Instance.mCurviness, 1);

        // Shift+D+B toggles debug mode once a press of B.
        bool debug_mode = GlobalGameState.Instance.mDebugMode;
        Input.SetKeys(new[] { KeyCode.LeftShift, KeyCode.D, KeyCode.B });
        GameScene.Frames(1);
        Assert.NotEqual(debug_mode, GlobalGameState.Instance.mDebugMode);
        // The same keys for another frame must not flip the mode back.
        Input.SetKeys(new[] { KeyCode.LeftShift, KeyCode.D, KeyCode.B });
        GameScene.Frames(1);
        Assert.NotEqual(debug_mode, GlobalGameState.Instance.mDebugMode);

        GameScene.Click(924, 718);
        Assert.DoesNotContain(Engine.mShown, shown => shown.EndsWith(" Curviness"));
    }

    static string[] Curves(Dictionary<VectorLine, WorldPoint[]> inLineToPoints)
    {
        // Turns each curve into its point numbers, such as "0,1,2,3", in the dictionary's order.
        return inLineToPoints.Values.Select(points => string.Join(",", points.Select(point => point.mNumber))).ToArray();
    }

    [Fact]
    public void SaveGameRefusesAMissingUserAndUploadsTheCurvesAsTheyStand()
    {
        GlobalGameState state = GlobalGameState.Instance;
        string error;
        Assert.False(state.SaveGame(string.Empty, "tester@levels.example", LevelCamera, out error));
        Assert.Contains("No Name", error);
        // An address without "@" is refused.
        Assert.False(state.SaveGame("Tester", "tester at levels.example", LevelCamera, out error));
        Assert.Contains("No mail", error);

        try
        {
            Assert.True(state.SaveGame("Saving Tester", "tester@levels.example", LevelCamera, out error), error);
            XMLDownloader downloader = new XMLDownloader();
            Assert.True(downloader.DownloadData(), downloader.Log);
            CurveLoader loader = new CurveLoader(downloader.mXMLAsText);
            Assert.True(loader.LoadDataFromXML());
            Assert.Equal("Saving Tester", loader.mPreviousUserName);
            Assert.Equal(state.mWorldPoints.Select(point => point.mPosition), loader.mWorldPoints.Select(point => point.mPosition));
            // Point 3 is shared: curve 0 ends there, and curves 1 and 2 start there.
            Assert.Equal(new[] { "0,1,2,3", "3,4,5,6", "3,7,8,9" }, Curves(loader.mLineToPoints));
        }
        finally
        {
            Levels.Reset();
        }
    }

    [Fact]
    public void CurveWriterStoresTheLevelAtAGivenPath()
    {
        // A random file name keeps runs from reading each other's file.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
        CameraPackage camera = new CameraPackage(new Vector3(10.5f, 20, -900), new Vector3(0, 90, 0), new Vector2(1, 500), 45.5f);
        // Written and read back where the decimal separator is a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Assert.True(new CurveWriter().CreateXMLFromCurves("Wrïter", "writer@levels.example", camera, path));

        CurveLoader loader = new CurveLoader(File.ReadAllText(path));
        Assert.True(loader.LoadDataFromXML());
        // The culture is restored before the asserts, so a failing assert does not leave de-DE in
        // place for other tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(camera.mPosition, loader.CameraSettings.mPosition);
        Assert.Equal(camera.mRotation, loader.CameraSettings.mRotation);
        Assert.Equal(camera.mClippingPlanes, loader.CameraSettings.mClippingPlanes);
        // 45.5 must survive being written under a culture that uses a comma as the decimal
        // separator.
        Assert.Equal(45.5f, loader.CameraSettings.mFieldOfView);
        Assert.Equal("Wrïter", loader.mPreviousUserName);
        Assert.Equal(GlobalGameState.Instance.mWorldPoints.Select(point => point.mColor), loader.mWorldPoints.Select(point => point.mColor));
        // Points are numbered 0 to 10, which gives 11.
        Assert.Equal(11, loader.mNumberOfWorldPoints);
        Assert.Equal(3, loader.mNumberOfCurves);
    }
}
