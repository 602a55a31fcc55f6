using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host on a fresh data folder; tests drive it with the host's commands and read the
/// game's objects and saved prefs.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter console = new StringWriter();
    readonly TextWriter originalConsole = Console.Out;

    protected GameTest()
    {
        Directory.CreateDirectory(dataFolder);
        Environment.SetEnvironmentVariable(EngineStandIn.DataFolderVariable, dataFolder);
        Console.SetOut(console);
        Start();
    }

    void Start()
    {
        Host.Start();
    }

    /// <summary>
    /// Quits and starts the host again on the same data folder, as a new run of the program.
    /// </summary>
    protected void Restart()
    {
        EngineStandIn.Quit();
        Start();
    }

    /// <summary>
    /// Runs the commands and returns what they printed, the game's own lines included.
    /// </summary>
    protected string Run(params string[] commands)
    {
        int start = console.GetStringBuilder().Length;
        foreach (string command in commands)
            Console.Write(Host.Run(command));
        return console.GetStringBuilder().ToString(start, console.GetStringBuilder().Length - start);
    }

    /// <summary>
    /// Plays as a guest, creates a server and waits until the local player has spawned.
    /// </summary>
    protected PlayerController EnterGame()
    {
        Run("click LoginCanvas/Login/GuestButton", "click MainMenu/ServerListPanel/CreateServerButton",
            "text MainMenu/CreateServerPanel/ServerNameField Camp", "click MainMenu/CreateServerPanel/CreateButton", "wait 0.5");
        return PlayerController.Instance;
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public void Dispose()
    {
        Console.SetOut(originalConsole);
        Directory.Delete(dataFolder, true);
    }
}
