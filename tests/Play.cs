using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started as the example starts it, with its output kept; no script may throw.</summary>
public abstract class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected readonly string prefs = Path.GetTempFileName();
    protected Game game;

    protected Play()
    {
        Console.SetOut(output);
        UnityEngine.Random.seed = 7;
        game = new Game(prefs);
    }

    protected string All { get { return output.ToString(); } }

    /// <summary>Runs the commands and gives what they printed.</summary>
    protected string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
            game.Run(command);
        return All.Substring(start);
    }

    protected void Restart() { game = new Game(prefs); }

    protected void StartLevel(int level) { Run("send Menu Play", "select 0" + level + "level", "send Menu SelectLevel"); }

    protected static PlayerController Player { get { return OverMind.Instance.playerController; } }

    protected static EnemyController[] Enemies
    {
        get { return Object.FindObjectsOfType(typeof(EnemyController)).Cast<EnemyController>().Where(e => !e.dead).ToArray(); }
    }

    protected static float Angle(EnemyController enemy) { return Game.Angle(enemy); }

    /// <summary>A finger's drag across the middle of the screen that brings the enemy under the crosshair.</summary>
    protected void AimAt(EnemyController enemy)
    {
        int x = 640 + (int)Math.Round(Angle(enemy) / Player.touchTurnSpeed);
        Run("touch 0 began 640 360", "touch 0 moved " + x + " 360", "touch 0 ended " + x + " 360");
    }

    /// <summary>Aims and holds attack for a second, again while a reload keeps the enemy alive.</summary>
    protected void Shoot(EnemyController enemy)
    {
        for (int i = 0; i < 3 && !enemy.dead; i++)
        {
            AimAt(enemy);
            Run("press attack", "wait 1", "release attack");
        }
    }

    protected static bool Active(string name) { return GameObject.Find(name) != null; }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
        Assert.Equal(0, Engine.errors);
    }
}
