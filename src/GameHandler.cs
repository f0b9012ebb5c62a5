using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's manager: holds the position and White's trinkets, raises the triggers that
/// GameEventsHandler answers, and keeps the board's pieces in step with the FEN.
/// </summary>
public class GameHandler : MonoBehaviour
{
	public static event Func<string, string> RoundStartTrigger;
	public static event Func<string, string, string> WhiteTurnTrigger;
	public static event Func<string, string> BlackTurnTrigger;
	public static event Action GetSpecialMovesTrigger;
	public static event Action<string, string, PieceInfo> PieceMovedTrigger;

	public List<string> TrinketInv = new List<string>();
	public int BlackLevel;
	public System.Random r = new System.Random();
	public int randomCount;
	public string FEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
	public int Coins;
	public int FullMoves;

	string sideToMove = "w";

	/// <summary>
	/// Each board letter with the PieceName and value of its piece; upper case is White.
	/// </summary>
	static readonly Dictionary<string, (string name, int value)> PieceTable = new Dictionary<string, (string, int)>
	{
		{ "P", ("Pawn", 1) }, { "N", ("Knight", 3) }, { "B", ("Bishop", 3) }, { "R", ("Rook", 5) },
		{ "Q", ("Queen", 9) }, { "K", ("King", 0) }, { "Z", ("DragonBishop", 5) }, { "H", ("Archbishop", 7) },
		{ "A", ("Amazon", 12) }, { "W", ("Wazir", 2) }, { "F", ("Ferz", 2) }, { "C", ("Camel", 3) },
		{ "V", ("Wildebeest", 6) }, { "M", ("Marshal", 8) }, { "S", ("SuperPawn", 2) }, { "E", ("Senator", 6) },
	};

	/// <summary>
	/// Starts a round on the position: the trinkets rewrite it, then the board shows it.
	/// </summary>
	public string StartRound(string fen)
	{
		FullMoves = int.Parse(fen.Split(' ')[5]);
		sideToMove = fen.Split(' ')[1];
		FEN = RoundStartTrigger(fen);
		ShowFEN(FEN);
		return FEN;
	}

	/// <summary>
	/// White's turn with the engine's best move (for example "e2e4"); afterwards the special move
	/// list holds this turn's moves.
	/// </summary>
	public string WhiteTurn(string bestMove)
	{
		FEN = WhiteTurnTrigger(ReadBoard(), bestMove);
		ShowFEN(FEN);
		gameObject.GetComponent<GameEventsHandler>().specialMoveList.Clear();
		GetSpecialMovesTrigger();
		return FEN;
	}

	public string BlackTurn()
	{
		FEN = BlackTurnTrigger(ReadBoard());
		ShowFEN(FEN);
		return FEN;
	}

	/// <summary>
	/// Moves the piece on from (lower case, as the engine writes it) to to. The trigger is raised
	/// before the piece moves.
	/// </summary>
	public void MovePiece(string from, string to)
	{
		PieceInfo piece = GameObject.Find("/Board/" + from.ToUpper()).GetComponent<TileInfo>().PieceOccupied;
		PieceMovedTrigger(from, to, piece);
		piece.MovePieceToTile(to.ToUpper());
		sideToMove = piece.isWhite ? "b" : "w";
		if (!piece.isWhite)
		{
			FullMoves++;
		}
	}

	/// <summary>
	/// The position as the board stands, with the side to move and the full move number.
	/// </summary>
	public string ReadBoard()
	{
		string board = "";
		for (int rank = 8; rank >= 1; rank--)
		{
			int empty = 0;
			foreach (char file in "ABCDEFGH")
			{
				PieceInfo piece = GameObject.Find("/Board/" + file + rank).GetComponent<TileInfo>().PieceOccupied;
				if (piece == null)
				{
					empty++;
					continue;
				}

				string letter = PieceTable.First(entry => entry.Value.name == piece.PieceName).Key;
				board += (empty > 0 ? empty.ToString() : "") + (piece.isWhite ? letter : letter.ToLower());
				empty = 0;
			}

			board += (empty > 0 ? empty.ToString() : "") + (rank > 1 ? "/" : "");
		}

		return board + " " + sideToMove + " - - 0 " + FullMoves;
	}

	/// <summary>
	/// The old pieces go and each letter of the position is placed on its tile.
	/// </summary>
	void ShowFEN(string fen)
	{
		foreach (PieceInfo piece in GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>())
		{
			Destroy(piece.gameObject);
		}

		string[] ranks = fen.Split(' ')[0].Split('/');
		for (int row = 0; row < 8; row++)
		{
			int file = 0;
			foreach (char letter in ranks[row])
			{
				if (char.IsDigit(letter))
				{
					file += letter - '0';
				}
				else
				{
					addPiece(GameObject.Find("/Board/" + "ABCDEFGH"[file] + (8 - row)).GetComponent<TileInfo>(), letter.ToString());
					file++;
				}
			}
		}
	}

	/// <summary>
	/// Makes a piece under /Pieces from a board letter and stands it on the tile.
	/// </summary>
	public void addPiece(TileInfo tile, string letter)
	{
		GameObject pieceObject = new GameObject(letter);
		pieceObject.transform.parent = GameObject.Find("/Pieces").transform;
		PieceInfo piece = pieceObject.AddComponent<PieceInfo>();
		(piece.PieceName, piece.value) = PieceTable[letter.ToUpper()];
		piece.isWhite = letter == letter.ToUpper();
		piece.MovePieceToTile(tile.name);
	}

	public void updateCoinDisplay()
	{
		Debug.Log("Coins: " + Coins);
	}

	public Vector3 Vector3New(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}
}
