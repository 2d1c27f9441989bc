/*
 * Runs the program on two scripted commands and checks that it returns 0 and is still in build
 * scene zero, the scene it loads at start.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void HostLoadsSceneZeroAndEndsWithItsInput()
	{
		GameRun.Start(typeof(StartTests), nameof(Run));
	}

	static void Run()
	{
		GameRun.Folders(GameRun.NewDir());
		System.Console.SetIn(new StringReader("wait 3\nshow\n"));
		Assert.Equal(0, Program.Main(new string[0]));
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
	}
}
