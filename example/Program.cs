// Plays the engine's part for the game's scene: builds it in code, then sends the messages that
// Unity would, frame by frame, until the game quits.
using System;
using System.IO;
using System.Linq;
using Assets;
using Brarario.Unity;
using UnityEngine;

GameObject main = new GameObject("Main");
main.AddComponent<GameDebugConfigMb>();
main.AddComponent<GameMainMb>();
GameObject camera = new GameObject("Camera");
camera.AddComponent<Camera>();
camera.AddComponent<CameraRenderScale>().RenderScale = 0.5f;

// Set by the quitting handler, this flag ends the frame loop early and keeps Application.Quit from
// being called again after the loop.
bool quitting = false;
Application.quitting += () =>
{
    quitting = true;
    Console.WriteLine("Application.Quit called");
};

// Start goes to every object once, before the first Update, as in Unity.
foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
    go.SendMessage("Start");
for (int frame = 1; frame <= 10 && !quitting; frame++)
{
    // A key is pressed on frame 5.
    Input.anyKeyDown = frame == 5;
    if (Input.anyKeyDown)
        Console.WriteLine($"Frame {frame}: a key is pressed");
    foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        go.SendMessage("Update");
    // Render messages go only to the camera, and only while it is active.
    if (camera.activeSelf)
    {
        camera.SendMessage("OnPreRender");
        camera.SendMessage("OnPostRender");
    }
    // Focus is lost on frame 2 and regained on frame 3, and targetFrameRate is printed after each
    // change.
    if (frame == 2 || frame == 3)
    {
        main.SendMessage("OnApplicationFocus", frame == 3);
        Console.WriteLine($"Frame {frame}: focus {frame == 3}, target frame rate {Application.targetFrameRate}");
    }
}
if (!quitting)
    Application.Quit();
// Quit and disable messages go only to the Main object.
main.SendMessage("OnApplicationQuit");
main.SendMessage("OnDisable");

// Takes the newest .log file by last write time. With no log file, Last throws
// InvalidOperationException.
string logFile = new DirectoryInfo(new FileSystemHelper().GetDirPath(FileType.Logs)).GetFiles("*.log")
    .OrderBy(x => x.LastWriteTimeUtc).Last().FullName;
Console.WriteLine("Steam client valid after quit: " + Steamworks.SteamClient.IsValid);
Console.WriteLine("Log file: " + logFile);
