using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hosts the game as the engine would: builds the scene, runs the engine's loop, and reads one
/// command a line. The chess engine is not here: its moves are typed.
/// </summary>
public static class Program
{
	/// <summary>
	/// The scene: a Board with the 64 tiles A1..H8 placed by file and rank, the Pieces root, and the
	/// object holding GameHandler and GameEventsHandler with what the inspector sets.
	/// </summary>
	public static GameEventsHandler BuildScene()
	{
		GameObject board = new GameObject("Board");
		for (int file = 0; file < 8; file++)
		{
			for (int rank = 1; rank <= 8; rank++)
			{
				GameObject tile = new GameObject("ABCDEFGH"[file] + rank.ToString());
				tile.transform.parent = board.transform;
				tile.transform.position = new Vector3(file, 0, rank - 1);
				tile.AddComponent<TileInfo>();
			}
		}

		new GameObject("Pieces");
		GameObject game = new GameObject("Game");
		GameEventsHandler events = game.AddComponent<GameEventsHandler>();
		events.gameHandler = game.AddComponent<GameHandler>();
		events.sfx = game.AddComponent<AudioSource>();
		events.MinefieldNotification = new AudioClip { name = "MinefieldNotification" };
		events.ICBMNotification = new AudioClip { name = "ICBMNotification" };
		events.BestMovePrefab = new GameObject("BestMovePrefab");
		events.ExplosionPrefab = new GameObject("ExplosionPrefab");
		events.ExplosionPrefab.AddComponent<ParticleSystem>();
		events.ExplosionPrefab.AddComponent<AudioSource>();
		return events;
	}

	static void Main()
	{
		GameEventsHandler events = BuildScene();
		GameHandler game = events.gameHandler;
		EngineLoop.Run();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2);
			try
			{
				switch (words[0])
				{
					case "trinket":
						game.TrinketInv.Add(words[1]);
						break;
					case "round":
						game.StartRound(words.Length > 1 ? words[1] : game.FEN);
						break;
					case "white":
						game.WhiteTurn(words[1]);
						break;
					case "black":
						game.BlackTurn();
						break;
					case "move":
						game.MovePiece(words[1].Substring(0, 2), words[1].Substring(2, 2));
						break;
					default:
						Console.WriteLine("unknown command: " + line);
						continue;
				}

				EngineLoop.Run();
				Console.WriteLine(game.ReadBoard());
				Console.WriteLine("Coins {0}, BlackLevel {1}, WazirCount {2}, Royal_Affair_Count {3}, MinefieldActive {4}, ExplosiveQueen {5}, special moves [{6}], markers [{7}]",
					game.Coins, game.BlackLevel, events.WazirCount, events.Royal_Affair_Count, events.MinefieldActive, events.ExplosiveQueen,
					string.Join(", ", events.specialMoveList.Select(move => move.Key + " " + move.Value)),
					string.Join(", ", events.BestMove.Select(marker => "abcdefgh"[(int)marker.transform.position.x] + ((int)marker.transform.position.z + 1).ToString())));
			}
			catch (Exception error)
			{
				Console.WriteLine("failed: " + line + ": " + error.Message);
			}
		}
	}
}
