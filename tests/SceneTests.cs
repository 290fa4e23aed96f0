using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the example scene, newly built, with the console caught so that the
/// sounds and gizmos that the stand-in prints can be read.
/// </summary>
public class SceneTests
{
    protected readonly StringWriter Output = new StringWriter();
    protected readonly ExampleScene Scene;
    protected readonly AIMain Enemy;
    protected readonly AIMain Ally;
    protected readonly GameObject Player;

    public SceneTests()
    {
        Console.SetOut(Output);
        Scene = ExampleScene.Build();
        Enemy = Scene.Enemy;
        Ally = Scene.Ally;
        Player = Scene.Player;
    }

    protected static bool Run(Func<bool> done, float seconds)
    {
        return ExampleScene.RunUntil(done, seconds);
    }
}
