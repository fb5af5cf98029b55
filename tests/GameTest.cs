using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh as the player program does, and reads what the stand-ins print.
public abstract class GameTest
{
	private StringWriter _printed = new StringWriter();

	protected GameTest()
	{
		Console.SetOut(_printed);
		Device.Start(null);
	}

	protected string Printed { get { return _printed.ToString(); } }

	protected string Screen { get { return Device.Screen(); } }

	protected List<FNode> Nodes { get { return Futile.stage.DrawnNodes(); } }

	protected Twirliebird Bird { get { return Nodes.OfType<Twirliebird>().First(); } }

	protected void Press(string name)
	{
		Assert.True(Device.Press(name), "no button " + name);
	}

	protected static int Pref(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	protected void StartRun()
	{
		Press("PlayButton");
		Device.Tap(10, 10);
	}

	protected void Die()
	{
		StartRun();
		Device.Wait(3);
	}

	// Flaps whenever the bird is below the middle of the next obstical's gap, where the coins are.
	protected void Fly(float seconds)
	{
		for (float time = 0; time < seconds; time += 2 * Engine.kFrameTime)
		{
			Twirliebird bird = Bird;
			Column next = Nodes.OfType<Column>().Where(column => column.Obstical.isVisible && column.x > bird.x - column.GetWidth()).OrderBy(column => column.x).FirstOrDefault();
			float targetY = next == null ? Main.instance.halfHeight : next.LocalToStage(new Vector2(0, next.Obstical.y)).y;
			if (bird.y < targetY)
				Device.Tap(10, 10);
			else
				Device.Wait(2 * Engine.kFrameTime);
		}
	}
}
