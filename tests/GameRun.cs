using System;
using System.IO;
using System.Reflection;
using ManagedSteam;
using UnityEngine;

// Each test starts the game as a new run of the program would: the previous run ends as the program's end
// does, the engine is cleared, and the game's statics go back to their initial values (its start-once
// flags, instances and caches), with fresh folders for the saves and the Steam cloud.
public static class GameRun
{
	public static void Fresh()
	{
		Engine.Shutdown();
		Engine.Reset();
		Steam.ClearRunData();
		Steam.Off = false;
		Steam.UserId = 1;
		Steam.CloudFolder = Directory.CreateTempSubdirectory("cloud").FullName;
		Application.persistentDataPath = Directory.CreateTempSubdirectory("persistent").FullName;
		foreach (Type type in typeof(GameData).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters)
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			type.TypeInitializer?.Invoke(null, null);
		}
	}
}
