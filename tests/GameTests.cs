/*
 * Each test gets a fresh scene from Program.BuildScene and drives it only through GameHandler. The
 * Round, Move and Board helpers start rounds, make moves and read the position back. After each
 * step they run EngineLoop, so Start and any queued coroutines finish first. The assertions
 * compare the piece-placement field of ReadBoard, Coins, and the counters and lists on
 * GameEventsHandler.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test plays through the example's scene and GameHandler's flow. The triggers are static, so
/// a finished scene empties its trinkets and leaves the hierarchy.
/// </summary>
public class GameTests : IDisposable
{
	const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
	// A seeded first roll of 2 passes every chance; one of 73 passes none.
	static System.Random Passing => new System.Random(35);
	/// <summary>
	/// Both properties build a new seeded generator on every read, so each assignment to game.r
	/// restarts the sequence from its first roll.
	/// </summary>
	static System.Random Failing => new System.Random(0);

	readonly GameEventsHandler events = Program.BuildScene();
	readonly GameHandler game;

	public GameTests()
	{
		game = events.gameHandler;
		// Runs Start on every TileInfo so AdjacentTiles and MiddleRight are filled before any
		// round begins.
		EngineLoop.Run();
	}

	public void Dispose()
	{
		game.TrinketInv.Clear();
		foreach (string root in new[] { "Board", "Pieces", "Game", "BestMovePrefab", "ExplosionPrefab" })
		{
			// Destroy clears the parent, which also drops the object from GameObject.roots, so the
			// next test's Find("/Board") reaches its own new board.
			UnityEngine.Object.Destroy(GameObject.Find("/" + root));
		}
	}

	string Round(string fen, params string[] trinkets)
	{
		// TrinketInv is never cleared between rounds of one test, so a second Round call adds to
		// the trinkets of the first.
		game.TrinketInv.AddRange(trinkets);
		game.StartRound(fen);
		EngineLoop.Run();
		return Board();
	}

	string Board()
	{
		// ReadBoard always writes "- - 0" for castling, en passant and halfmove, so only the
		// placement field before the first space is compared.
		return game.ReadBoard().Split(' ')[0];
	}

	void Move(string move)
	{
		// Substring(2) keeps the rest, so "e2e4" gives "e2" and "e4"; MovePiece upper-cases both.
		game.MovePiece(move.Substring(0, 2), move.Substring(2));
		EngineLoop.Run();
	}

	[Fact]
	public void RoundPlacesThePositionAndMovesAreReadBack()
	{
		Round("4k3/8/8/8/8/8/8/2BppBK1 w - - 0 7");
		Move("g1g2");
		Assert.Equal("4k3/8/8/8/8/8/6K1/2BppB2 b - - 0 7", game.ReadBoard());
		Move("e1f1");
		// The black pawn e1 takes the bishop on f1, so the side becomes w and FullMoves goes from
		// 7 to 8.
		Assert.Equal("4k3/8/8/8/8/8/6K1/2Bp1p2 w - - 0 8", game.ReadBoard());
	}

	[Fact]
	public void AmazonTakesTheFirstQueenAndRaisesBlackLevelOnce()
	{
		Assert.Equal("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBAKBNR", Round(Start, "Amazon"));
		// Amazon is still in the inventory here, so BlackLevel 3 is checked after two rounds that
		// both hold it.
		Round(Start);
		Assert.Equal(3, game.BlackLevel);
	}

	[Fact]
	public void DragonEggTurnsAPawnPerEggUnlessEggsOutnumberBishops()
	{
		string board = Round(Start, "Dragon_Egg");
		Assert.Equal(1, board.Count(c => c == 'Z'));
		Assert.Equal(7, board.Count(c => c == 'P'));
		// The inventory now holds three Dragon_Egg, one left from the first round and two added
		// here.
		Assert.Equal(Start.Split(' ')[0], Round(Start, "Dragon_Egg", "Dragon_Egg"));
	}

	[Fact]
	public void HolyLightRollsOnBothTurnsOnlyWhenItPasses()
	{
		Round("4k3/8/8/8/8/8/8/2Z1KZ2 w - - 0 1", "Holy_Light");
		game.r = Failing;
		game.WhiteTurn("e1e2");
		Assert.Equal("4k3/8/8/8/8/8/8/2Z1KZ2", Board());
		game.r = Passing;
		game.WhiteTurn("e1e2");
		Assert.Equal(1, Board().Count(c => c == 'H'));
		// The generator read in the turn before has moved on, so a new Passing one is needed for
		// this roll.
		game.r = Passing;
		game.BlackTurn();
		Assert.Equal("4k3/8/8/8/8/8/8/2H1KH2", Board());
	}

	[Fact]
	public void DesertAndSenateTakeTheFirstPiecesUpToHowManyThereAre()
	{
		Assert.Equal("RCBQKBNR", Round(Start, "From_Desert").Split('/')[7]);
		// With the inventory carried over, this round has three From_Desert and three The_Senate.
		Assert.Equal("ECBQKBCE", Round(Start, "From_Desert", "From_Desert", "The_Senate", "The_Senate", "The_Senate").Split('/')[7]);
	}

	[Fact]
	public void DoubleTroubleNeedsAKnightAndACamel()
	{
		Assert.Equal("RNBQKBNR", Round(Start, "Double_Trouble").Split('/')[7]);
		// Double_Trouble from the first round is still held, so this round has both it and
		// From_Desert.
		Assert.Equal("RVBQKBVR", Round(Start, "From_Desert").Split('/')[7]);
	}

	[Fact]
	public void FieldPromotionTakesE2ThenRandomPawns()
	{
		Assert.Equal("PPPPMPPP", Round(Start, "Field_Promotion").Split('/')[6]);
		// The second round holds two Field_Promotion, hence two M.
		Assert.Equal(2, Round(Start, "Field_Promotion").Count(c => c == 'M'));
	}

	[Fact]
	public void SuperPawnianTurnsRandomPawns()
	{
		string rank = Round(Start, "Super_Pawnian").Split('/')[6];
		Assert.Equal(1, rank.Count(c => c == 'S'));
		Assert.Equal(7, rank.Count(c => c == 'P'));
	}

	[Fact]
	public void FerzCurseTurnsBothQueens()
	{
		Assert.Equal("rnbfkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBFKBNR", Round(Start, "Ferz_Curse"));
	}

	[Fact]
	public void WazirUpgradeOffersTheDoubleStepAndSpawnsWhileChargesLast()
	{
		Round(Start, "Wazir_Upgrade");
		game.WhiteTurn("e2e4");
		Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("e2e4", "Wazir_Upgrade"), events.specialMoveList);
		Assert.Contains(GameObject.Find("/Board/E4").GetComponent<TileInfo>(), GameObject.Find("/Board/E2").GetComponent<TileInfo>().PieceOccupied.AvailibleMoves);
		Move("e2e4");
		Move("d2d4");
		Move("c2c4");
		// Only the first two double steps leave a W on d2 and e2; c2 stays empty.
		Assert.Equal("PP1WWPPP", Board().Split('/')[6]);
	}

	[Theory]
	[InlineData("c1f1")]
	[InlineData("f1c1")]
	public void IlVanticanoSwapsTheBishopsAndPaysDoubleForThePawns(string swap)
	{
		Round("4k3/8/8/8/8/8/8/2BppBK1 w - - 0 1", "IlVanticano");
		game.WhiteTurn("e1e2");
		Assert.Equal(new[] { "c1f1", "f1c1" }, events.specialMoveList.Select(move => move.Key));
		Move(swap);
		Assert.Equal("2B2BK1", Board().Split('/')[7]);
		// The two pawns are worth 1 each in the piece table; doubled, that is 4.
		Assert.Equal(4, game.Coins);
	}

	[Fact]
	public void IlVanticanoBoomRemovesBothBishopsAndTheirNeighbours()
	{
		Round("4k3/8/8/8/8/8/1n6/2BppBK1 w - - 0 1", "IlVanticano", "IlVanticanoBOOM");
		Move("c1f1");
		Assert.Equal("4k3/8/8/8/8/8/8/8", Board());
		Assert.Equal(10, game.Coins);
	}

	[Fact]
	public void MinefieldBlowsUpACaptureAndItsNeighbours()
	{
		Round("4k3/8/2n5/3p4/4P3/8/8/4K3 w - - 0 1", "Minefield");
		game.r = Passing;
		game.WhiteTurn("e4d5");
		Assert.True(events.MinefieldActive);
		Move("e4d5");
		Assert.Equal("4k3/8/8/8/8/8/8/4K3", Board());
		// The black pawn and knight are worth 1 and 3 in the piece table, which adds to 4.
		Assert.Equal(4, game.Coins);
		Assert.False(events.MinefieldActive);
	}

	[Fact]
	public void MinefieldArmsOnlyOnItsRollAndAQuietMoveSpendsIt()
	{
		Round("4k3/8/2n5/3p4/4P3/8/8/4K3 w - - 0 1", "Minefield");
		game.r = Failing;
		game.WhiteTurn("e4d5");
		Assert.False(events.MinefieldActive);
		game.r = Passing;
		game.WhiteTurn("e4e5");
		Move("e4e5");
		Move("c6e5");
		// The quiet e4e5 spent the mine, so the knight's capture on e5 removes only the pawn and
		// pays nothing.
		Assert.Equal("4k3/8/8/3pn3/8/8/8/4K3", Board());
		Assert.Equal(0, game.Coins);
	}

	[Fact]
	public void IcbmArmsAtMoveEightAndTheQueensCaptureExplodes()
	{
		Round("4k3/8/8/8/4n3/3p4/8/3QK3 w - - 0 8", "ICBM");
		game.WhiteTurn("d1d3");
		Assert.True(events.ExplosiveQueen);
		Move("d1d3");
		Assert.Equal("4k3/8/8/8/8/8/8/4K3", Board());
		Assert.Equal(3, game.Coins);
	}

	[Fact]
	public void IcbmChargeIsLostOnAnotherMove()
	{
		Round("4k3/8/8/8/4n3/3p4/8/3QK3 w - - 0 8", "ICBM");
		game.WhiteTurn("e1e2");
		Move("e1e2");
		Move("d1d3");
		// The king move in between drops the charge, so the queen's capture on d3 leaves the
		// knight on e4.
		Assert.Equal("4k3/8/8/8/4n3/3Q4/4K3/8", Board());
		Assert.Equal(0, game.Coins);
	}

	[Fact]
	public void RoyalAffairCountsOneAMoveToTenWhileTheQueenIsBesideTheKing()
	{
		Round("4k3/8/8/8/8/8/8/3QK3 w - - 0 1", "Royal_Affair");
		for (int move = 1; move <= 11; move++)
		{
			Move(move % 2 == 1 ? "d1d2" : "d2d1");
			// The count runs 1 to 10, and the eleventh move brings it back to 0, as move % 11
			// gives.
			Assert.Equal(move % 11, events.Royal_Affair_Count);
		}

		Move("d2d5");
		// On d5 and d6 the queen is no longer beside the king on e1, so the count falls to 0.
		Move("d5d6");
		Assert.Equal(0, events.Royal_Affair_Count);
	}

	[Fact]
	public void AnalBeadsMarkTheBestMoveOnEvenMovesUntilAMove()
	{
		Round(Start, "Anal_Beads");
		game.WhiteTurn("e2e4");
		// FullMoves is still 1 on this turn, so no markers appear; Black's e7e5 then raises it to
		// 2.
		Assert.Empty(events.BestMove);
		Move("e2e4");
		Move("e7e5");
		game.WhiteTurn("d2d4");
		// Tiles sit at (file, 0, rank-1), so x 3 with z 1 and 3 marks d2 and d4, the squares of
		// the best move.
		Assert.Equal(new[] { 3f, 3f }, events.BestMove.Select(marker => marker.transform.position.x));
		Assert.Equal(new[] { 1f, 3f }, events.BestMove.Select(marker => marker.transform.position.z));
		Move("d2d4");
		Assert.Empty(events.BestMove);
	}
}
