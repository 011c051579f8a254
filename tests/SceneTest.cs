using System;
using System.IO;
using Portal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tests share the engine's static state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the example's scenes against its own portal stand-in, with PlayerPrefs in a temp file.
public abstract class SceneTest : IDisposable
{
    protected readonly PortalServer portal = new PortalServer("agent", "secret");
    /// <summary>
    /// Each test gets its own file, so a remembered login never carries over to the next test.
    /// </summary>
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");

    protected SceneTest()
    {
        EngineHost.Reset();
        PlayerPrefs.FilePath = prefsFile;
        // Short rounds keep the game tests within their timeouts.
        portal.RoundSeconds = 3;
        portal.Start();
        // The portal's URLs hold the port it picked, so they can only be registered after Start.
        Scenes.Register(portal.Url + "api/auth/login", portal.Url + "api/agent/result/current");
    }

    // Builds the scene; its scripts start on the next frame.
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        EngineHost.Step();
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    protected static bool LogIn(string password)
    {
        Load("LoginScene");
        EngineHost.Step();
        EngineHost.Type("inputUser", "agent");
        EngineHost.Type("inputPassword", password);
        EngineHost.Click("btnLogin");
        return EngineHost.RunUntil(() => Shown("LobbyController"), 5);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        portal.Dispose();
        File.Delete(prefsFile);
    }
}
