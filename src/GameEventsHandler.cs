/*
 * Applies trinket effects to a chess game by rewriting FEN strings and by acting on board tiles
 * and pieces. Start hooks the handlers to GameHandler's static events. At round start a fixed
 * chain of methods each takes the FEN, swaps piece letters for the trinkets held and passes the
 * result to the next. Turn handlers arm one-shot flags and roll Holy_Light, GetSpecialMoves adds
 * entries to specialMoveList and tiles to pieces' AvailibleMoves, and OnPieceMoves then uses up
 * the armed flags and resolves blasts, swaps and counters. Trinkets are strings in
 * gameHandler.TrinketInv, and holding several copies of one raises its count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameEventsHandler : MonoBehaviour
{
	public GameHandler gameHandler;
	/// <summary>
	/// Each entry pairs a move written as two lowercase squares, such as "e2e4", with the id of the
	/// trinket that granted it.
	/// </summary>
	public List<KeyValuePair<string, string>> specialMoveList = new List<KeyValuePair<string, string>>();
	/// <summary>
	/// Marker objects spawned by Anal_Beads; they are destroyed and the list cleared on the next
	/// reported move or on an odd full move.
	/// </summary>
	public List<GameObject> BestMove = new List<GameObject>();
	/// <summary>
	/// Armed by ICBM_Init and cleared by ICBM on the next reported move, whether or not that move
	/// explodes.
	/// </summary>
	public bool ExplosiveQueen;
	/// <summary>
	/// Same one-shot pattern as ExplosiveQueen: set by Minefield_Init and cleared on the next move
	/// seen by Minefield.
	/// </summary>
	public bool MinefieldActive;
	/// <summary>
	/// Remaining Wazir spawns; it grows by two per Wazir_Upgrade copy at each round start and drops
	/// by one per spawn.
	/// </summary>
	public int WazirCount;
	/// <summary>
	/// Moves counted by Royal_Affair, kept between 0 and 10.
	/// </summary>
	public int Royal_Affair_Count;
	/// <summary>
	/// Keeps the Amazon BlackLevel bonus to a single application across rounds.
	/// </summary>
	public bool AmazonSkill;

	public AudioSource sfx;
	public AudioClip MinefieldNotification, ICBMNotification;
	public GameObject BestMovePrefab;
	/// <summary>
	/// sfx plays the Minefield and ICBM notifications; ExplosionPrefab needs a ParticleSystem and
	/// an AudioSource, which Explode plays.
	/// </summary>
	public GameObject ExplosionPrefab;

	void Start()
	{
		// These are static events on GameHandler; the handlers that return a string hand back the
		// FEN that GameHandler goes on with.
		GameHandler.RoundStartTrigger += OnRoundStart;
		GameHandler.BlackTurnTrigger += OnBlackTurn;
		GameHandler.WhiteTurnTrigger += OnWhiteTurn;
		GameHandler.GetSpecialMovesTrigger += GetSpecialMoves;
		GameHandler.PieceMovedTrigger += OnPieceMoves;
	}

	string OnRoundStart(string fen)
	{
		// Order matters: From_Desert runs before Double_Trouble, so with two white knights and one
		// From_Desert copy the first knight becomes C, and Double_Trouble then finds both N and C
		// and turns them all to V. Amazon runs before Ferz_Curse, so queens already turned to A
		// are not cursed, and each pawn step draws only from pawns the earlier steps left.
		Init_Wazir();
		fen = Amazon(fen);
		fen = Dragon_Egg(fen);
		fen = Holy_Light(fen, false);
		fen = From_Desert(fen);
		fen = Double_Trouble(fen);
		fen = Field_Promotion(fen);
		fen = Super_Pawnian(fen);
		fen = Ferz_Curse(fen);
		fen = The_Senate(fen);
		// The bonus is added the first round the Amazon trinket is held; AmazonSkill then stays
		// true, so later rounds add nothing.
		if (!AmazonSkill & gameHandler.TrinketInv.Contains("Amazon"))
		{
			AmazonSkill = true;
			gameHandler.BlackLevel += 3;
		}

		return fen;
	}

	string OnWhiteTurn(string fen, string bm)
	{
		// Both Init calls arm flags before White moves; their effects resolve in OnPieceMoves on
		// the move that follows.
		Minefield_Init();
		ICBM_Init();
		// Shows best-move markers on even full moves and clears them on odd ones; bm is scanned
		// for its first two squares.
		Anal_Beads(bm, false);
		fen = Holy_Light(fen, true);
		return fen;
	}

	string OnBlackTurn(string fen)
	{
		// Holy_Light rolls on each black turn and each white turn, so there are two rolls per full
		// move, each converting at most one Z.
		fen = Holy_Light(fen, true);
		return fen;
	}

	void GetSpecialMoves()
	{
		// Both read the current gameHandler.FEN, not the FEN passed to the turn handlers.
		AddIlVanticanoSpecialMove();
		AddWazirSpecialMove();
	}

	void OnPieceMoves(string from, string to, PieceInfo piece)
	{

		// These run in this order on every reported move; ICBM comes before Minefield, so both can
		// fire on one move, and Anal_Beads with Bypass true removes the markers last.
		Wazir_Upgrade(from, to, piece);
		IlVanticano(from, to, piece);
		ICBM(to, piece);
		Minefield(to, piece);
		Royal_Affair();
		Anal_Beads(null, true);

	}

	string Dragon_Egg(string fen)
	{
		string TrinketID = "Dragon_Egg";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			Regex PieceRegex = new Regex("B");

			string PieceToFind = "B";
			string PieceToReplace = "Z";

			int DragonCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
			string[] SplitFEN = fen.Split(' ');
			// Rebuilds the five trailing FEN fields with their leading spaces, so "... w KQkq - 0
			// 1" gives " w KQkq - 0 1"; every rewrite below uses this pattern and needs all six
			// fields present.
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];
			string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

			// Uppercase letters are White's pieces in FEN, so only white bishops are counted
			// against the number of copies.
			int PieceCount = PieceRegex.Matches(CleanFEN).Count;

			if (DragonCount > PieceCount)
			{

				CleanFEN.Replace(PieceToFind, PieceToReplace);

				if (!gameHandler.TrinketInv.Contains("Holy_Light"))
				{
					CleanFEN.Replace("K", PieceToReplace);
				}

				fen = SplitFEN[0] + OnlyStats;
				return fen;
			}

			else
			{
				// Positions of white pawns in the placement string; CharList holds one-character
				// strings, so an index maps straight to a character.
				List<int> PPIndex = new List<int>();

				for (int i = 0; i < CharList.Length; i++)
				{
					if (CharList[i] == "P")
					{
						PPIndex.Add(i);
					}
				}

				// One random pick per copy, drawn with replacement, so two copies can land on the
				// same pawn and change only one. Each draw from the shared generator r is matched
				// by a randomCount increment.
				for (int i = 1; i <= DragonCount; i++)
				{
					int pos = PPIndex[gameHandler.r.Next(0, PPIndex.Count)];
					gameHandler.randomCount++;
					CharList[pos] = PieceToReplace;
				}

				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string Holy_Light(string fen, bool mode)
	{
		string TrinketID = "Holy_Light";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			string PieceToFind = "Z";
			string PieceToReplace = "H";

			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			if (CleanFEN.Contains(PieceToFind) & mode)
			{
				// Roll of 1 to 100; values 1 to 20 pass, a 20% chance, and the roll is counted in
				// randomCount even when it fails.
				int RandomValue = gameHandler.r.Next(1, 101);
				gameHandler.randomCount++;
				if (RandomValue <= 20)
				{
					string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

					List<int> ZIndex = new List<int>();
					for (int i = 0; i < CharList.Length; i++)
					{
						if (CharList[i] == PieceToFind)
						{
							ZIndex.Add(i);
						}
					}

					// One Z, chosen uniformly, becomes H per successful roll.
					int pos = ZIndex[gameHandler.r.Next(0, ZIndex.Count)];
					gameHandler.randomCount++;
					CharList[pos] = PieceToReplace;

					fen = String.Join("", CharList) + OnlyStats;
					return fen;
				}
			}

			else
			{
				// Reached only by the round-start call, and only when the placement has no white
				// king.
				if (mode == false & !CleanFEN.Contains("K"))
				{
					String[] CharList = CleanFEN.Split("");
					CharList[CharList.Length - 1 - 5] = "K";
				}
			}
		}

		return fen;
	}

	string From_Desert(string fen)
	{
		string TrinketID = "From_Desert";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			string PieceToFind = "N";
			string PieceToReplace = "C";

			Regex PieceRegex = new Regex(PieceToFind);

			// The number of copies sets how many knights change, capped below at the white knight
			// count.
			int DesertCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
			Debug.Log(DesertCount);
			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			if (CleanFEN.Contains(PieceToFind))
			{
				string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

				int PieceCount = PieceRegex.Matches(CleanFEN).Count;

				if ((DesertCount > PieceCount))
				{
					DesertCount = PieceCount;
				}

				List<int> NIndex = new List<int>();
				for (int i = 0; i < CharList.Length; i++)
				{
					if (CharList[i] == PieceToFind)
					{
						NIndex.Add(i);
					}
				}

				// Knights are taken in string order, not at random: FEN lists rank 8 first and
				// each rank from the a-file, so in "RNBQKBNR" on rank 1 one copy changes the b1
				// knight.
				for (int i = 1; i <= DesertCount; i++)
				{
					int pos = NIndex[i - 1];
					CharList[pos] = PieceToReplace;
				}

				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string Double_Trouble(string fen)
	{
		string TrinketID = "Double_Trouble";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			string KnightPiece = "N";
			string CamelPiece = "C";
			string PieceToReplace = "V";

			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			// Needs a white knight and a white camel at the same time; then every white N and C
			// becomes V, however many copies are held.
			if ((CleanFEN.Contains(KnightPiece) && CleanFEN.Contains(CamelPiece)))
			{
				CleanFEN = CleanFEN.Replace(KnightPiece, PieceToReplace);
				CleanFEN = CleanFEN.Replace(CamelPiece, PieceToReplace);
				fen = CleanFEN + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string Field_Promotion(string fen)
	{
		string TrinketID = "Field_Promotion";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			string PieceToFind = "P";
			Regex PieceRegex = new Regex(PieceToFind);
			string PieceToReplace = "M";

			// Copies held; one can be used up by the fixed-position check before the random picks.
			int promoFieldCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			if (CleanFEN.Contains(PieceToFind))
			{
				string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

				int PieceCount = PieceRegex.Matches(CleanFEN).Count;

				// A pawn at this fixed offset from the end of the placement is converted first and
				// uses up one copy.
				if (CleanFEN[CleanFEN.Length - 1 - 12] == 'P')
				{
					CharList[CharList.Length - 1 - 12] = PieceToReplace;

					promoFieldCount -= 1;
				}

				// If that used the last copy, the other pawns are left alone.
				if (promoFieldCount <= 0)
				{
					fen = String.Join("", CharList) + OnlyStats;
					return fen;
				}

				// The cap uses the pawn count read before the fixed-position conversion.
				if (promoFieldCount > PieceCount)
				{
					promoFieldCount = PieceCount;
				}

				List<int> PieceIndex = new List<int>();
				for (int i = 0; i < CharList.Length; i++)
				{
					if (CharList[i] == PieceToFind)
					{
						PieceIndex.Add(i);
					}
				}

				// Random picks, drawn with replacement, over the pawns still marked P.
				for (int i = 1; i <= promoFieldCount; i++)
				{
					int pos = PieceIndex[gameHandler.r.Next(0, PieceIndex.Count)];
					gameHandler.randomCount++;
					CharList[pos] = PieceToReplace;
				}

				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string Super_Pawnian(string fen)
	{
		string TrinketID = "Super_Pawnian";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			string PieceToFind = "P";
			string PieceToReplace = "S";
			Regex PieceRegex = new Regex(PieceToFind);

			// Copies held, capped below at the white pawn count.
			int superPawnianCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			if (CleanFEN.Contains(PieceToFind))
			{
				string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

				int PieceCount = PieceRegex.Matches(CleanFEN).Count;

				if (superPawnianCount > PieceCount)
				{
					superPawnianCount = PieceCount;
				}

				List<int> PieceIndex = new List<int>();
				for (int i = 0; i < CharList.Length; i++)
				{
					if (CharList[i] == PieceToFind)
					{
						PieceIndex.Add(i);
					}
				}

				// Same random pick as Field_Promotion; pawns already turned to Z or M by earlier
				// steps in OnRoundStart are no longer candidates.
				for (int i = 1; i <= superPawnianCount; i++)
				{
					int pos = PieceIndex[gameHandler.r.Next(0, PieceIndex.Count)];
					gameHandler.randomCount++;
					CharList[pos] = PieceToReplace;
				}

				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string Amazon(string fen)
	{

		string TrinketID = "Amazon";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			string PieceToFind = "Q";
			string PieceToReplace = "A";
			Regex PieceRegex = new Regex(PieceToFind);

			// Copies held, capped below at the number of white queens.
			int amazonCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			if (CleanFEN.Contains(PieceToFind))
			{
				string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

				int PieceCount = PieceRegex.Matches(CleanFEN).Count;

				if (amazonCount > PieceCount)
				{
					amazonCount = PieceCount;
				}

				List<int> PieceIndex = new List<int>();
				for (int i = 0; i < CharList.Length; i++)
				{
					if (CharList[i] == PieceToFind)
					{
						PieceIndex.Add(i);
					}
				}

				// Each pass writes to the first white queen in string order.
				for (int i = 1; i <= amazonCount; i++)
				{
					int pos = PieceIndex[0];
					gameHandler.randomCount++;
					CharList[pos] = PieceToReplace;
				}

				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string Ferz_Curse(string fen)
	{

		string TrinketID = "Ferz_Curse";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			string PieceWhiteFind = "Q";
			string PieceBlackFind = "q";

			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			// Queens of both colours are affected.
			if ((CleanFEN.Contains(PieceWhiteFind) || CleanFEN.Contains(PieceBlackFind)))
			{
				string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

				List<int> PieceIndex = new List<int>();
				for (int i = 0; i < CharList.Length; i++)
				{
					string Str = CharList[i];
					if (Str == PieceWhiteFind || Str == PieceBlackFind)
					{
						PieceIndex.Add(i);
					}
				}

				foreach (int i in PieceIndex)
				{
					// The case of the original letter decides the colour: Q becomes F and q
					// becomes f. Every queen changes, however many copies are held.
					CharList[i] = CharList[i] == CharList[i].ToUpper() ? "F" : "f";
				}

				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}

	string The_Senate(string fen)
	{
		string TrinketID = "The_Senate";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			string PieceToFind = "R";
			Regex PieceRegex = new Regex(PieceToFind);
			string PieceToReplace = "E";

			// Copies held, capped at the rook count; rooks are taken in string order as in
			// From_Desert, so on the back rank "RNBQKBNR" one copy changes the a1 rook.
			int SenateCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
			string[] SplitFEN = fen.Split(' ');
			string OnlyStats = " " + SplitFEN[1] + " " + SplitFEN[2] + " " + SplitFEN[3] + " " + SplitFEN[4] + " " + SplitFEN[5];

			string CleanFEN = SplitFEN[0];

			if (CleanFEN.Contains(PieceToFind))
			{
				string[] CharList = CleanFEN.Select(c => c.ToString()).ToArray();

				int PieceCount = PieceRegex.Matches(CleanFEN).Count;

				if (SenateCount > PieceCount)
				{
					SenateCount = PieceCount;
				}

				List<int> PieceIndex = new List<int>();
				for (int i = 0; i < CharList.Length; i++)
				{
					if (CharList[i] == PieceToFind)
					{
						PieceIndex.Add(i);
					}
				}

				for (int i = 1; i <= SenateCount; i++)
				{
					int pos = PieceIndex[i - 1];
					CharList[pos] = PieceToReplace;
				}
				Debug.Log(OnlyStats);
				fen = String.Join("", CharList) + OnlyStats;
				return fen;
			}
		}

		return fen;
	}




	void Init_Wazir()
	{
		string TrinketID = "Wazir_Upgrade";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			int TrinketCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count();
			// WazirCount is not reset here, so spawns left unused carry over into the next round.
			WazirCount += 2 * TrinketCount;
		}
	}

	void AddWazirSpecialMove()
	{
		string TrinketID = "Wazir_Upgrade";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			string PieceToFind = "P";
			string letters = ("ABCDEFGH");
			string numbers = ("12345678");
			// After splitting on '/', index 6 is the seventh rank listed; FEN lists rank 8 first,
			// so this is rank 2, matching inverseRow "2".
			string FEN = gameHandler.FEN.Split(' ')[0].Split('/')[6];

			string inverseRow = numbers[1].ToString();

			if (FEN.Contains(PieceToFind))
			{
				int counter = 0;
				Regex searchR = new Regex(@"\d");
				// counter tracks the file: a digit n adds n-1 and the increment at the loop end
				// adds 1, so "3P4" moves counter to 3 before P, giving file D.
				for (int i = 0; i < FEN.Length; i++)
				{
					string str = FEN[i].ToString();

					if (searchR.IsMatch(str))
					{
						int num = int.Parse(str);
						counter += num - 1;
					}
					else
					{
						if (str == PieceToFind)
						{
							string xFile = letters[counter].ToString();
							string originTruePos = xFile + inverseRow;
							TileInfo OriginTile = GameObject.Find("/Board/" + originTruePos).GetComponent<TileInfo>();
							if (OriginTile != null)
							{
								if (OriginTile.PieceOccupied != null)
								{
									PieceInfo WazirPiece = OriginTile.PieceOccupied;
									// Builds the double step from rank 2 to rank 4 on the same
									// file, for example "d2d4".
									string specialMove = originTruePos.ToLower() + xFile.ToLower() + numbers[3];
									TileInfo targetTile = GameObject.Find("/Board/" + xFile + numbers[3]).GetComponent<TileInfo>();
									specialMoveList.Add(new KeyValuePair<string, string>(specialMove, TrinketID));

									// + That WAZIR! Upgrade
									if (!WazirPiece.AvailibleMoves.Contains(targetTile))
									{
										WazirPiece.AvailibleMoves.Add(targetTile);
									}


								}
							}
						}
					}

					counter++;
				}


			}
		}
	}

	void Wazir_Upgrade(string from, string to, PieceInfo piece)
	{
		string TrinketID = "Wazir_Upgrade";
		if (gameHandler.TrinketInv.Contains(TrinketID) && (piece.PieceName == "Pawn") && piece.isWhite)
		{
			// The rank is the digit at index 1 of a square such as "e2"; a white pawn going from
			// rank 2 to rank 4 gives a distance of 2.
			int FromRank = int.Parse(from[1].ToString());
			int ToRank = int.Parse(to[1].ToString());

			Debug.Log(string.Format("Distance = {0}", (ToRank - FromRank)));
			// A double step spends one WazirCount and spawns a piece on the square the pawn left.
			if (((ToRank - FromRank) == 2) && WazirCount > 0)
			{
				TileInfo TileSpawn = GameObject.Find("/Board/" + from.Trim().ToUpper()).GetComponent<TileInfo>();
				StartCoroutine(addWazir(TileSpawn));
				WazirCount--;
			}
		}
	}

	IEnumerator addWazir(TileInfo Tile)
	{
		// The spawn lands half a second after the move.
		yield return new WaitForSeconds(0.5f);
		gameHandler.addPiece(Tile, "W");
	}




	void AddIlVanticanoSpecialMove()
	{
		string TrinketID = "IlVanticano";
		string TrinketIDBoom = "IlVanticanoBOOM";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			// Looks for two white bishop-type pieces (B, Z or H) with two black pawns between them
			// on one rank; the whole-placement match is only a quick test, and the per-rank scan
			// below finds the squares.
			Regex ilVanticanoRegex = new Regex(@"(B|Z|H)pp(B|Z|H)");
			string FEN = gameHandler.FEN.Split(' ')[0];

			if (ilVanticanoRegex.IsMatch(FEN))
			{
				string[] rowSplit = FEN.Split('/');
				string letters = ("ABCDEFGH");
				string numbers = ("12345678");
				Regex searchR = new Regex(@"\d");
				Regex searchV = new Regex(@"(B|Z|H)");

				for (int rowDex = 0; rowDex < rowSplit.Length; rowDex++)
				{
					string row = rowSplit[rowDex];
					// FEN lists rank 8 first, so rowDex 0 is rank "8" and rowDex 7 is rank "1".
					string newNumbers = numbers[7 - rowDex].ToString();
					int counter = 0;


					for (int i = 0; i < row.Length; i++)
					{
						string str = row[i].ToString();

						// Index on row to find
						if (searchR.IsMatch(str))
						{
							int num = int.Parse(str) - 1;
							counter += num;

						}
						else if (searchV.IsMatch(str) && counter <= 4)
						{
							// counter at most 4 keeps counter + 3 a valid file index, since the
							// partner sits three files to the right. In the row "2BppB2", '2'
							// brings counter to 2, B at i=1 is file C and row[2..4] is "ppB", so
							// the squares are C and F.
							string xFile = letters[counter].ToString();
							string originTruePos = xFile + newNumbers;
							if ((i + 3) < row.Length)
							{
								bool PawnCheck = (row[i + 1] == 'p');
								bool PawnCheck2 = (row[i + 2] == 'p');
								bool BishopCheck = searchV.IsMatch(row[i + 3].ToString());
								if ((PawnCheck & PawnCheck2) & BishopCheck)
								{
									// The BOOM id is recorded instead of the plain one when both
									// are held; each frame gives moves in both directions, and
									// each bishop gets the other's tile.
									string TrinketToPush = gameHandler.TrinketInv.Contains(TrinketIDBoom) ? TrinketIDBoom : TrinketID;

									string originSquare = originTruePos.ToLower();
									string xFileF = letters[counter + 3].ToString();
									string targetSquare = xFileF.ToLower() + newNumbers;

									TileInfo originTile = GameObject.Find("/Board/" + originTruePos).GetComponent<TileInfo>();
									TileInfo targetTile = GameObject.Find("/Board/" + targetSquare.ToUpper()).GetComponent<TileInfo>();

									PieceInfo pieceOne = originTile.PieceOccupied;
									PieceInfo pieceTwo = targetTile.PieceOccupied;

									pieceOne.AvailibleMoves.Add(targetTile);
									pieceTwo.AvailibleMoves.Add(originTile);

									specialMoveList.Add(new KeyValuePair<string, string>(originSquare + targetSquare, TrinketToPush));
									specialMoveList.Add(new KeyValuePair<string, string>(targetSquare + originSquare, TrinketToPush));
								}
							}
						}

						counter++;
					}
				}


			}
		}
	}

	void IlVanticano(string from, string to, PieceInfo piece)
	{
		string TrinketID = "IlVanticano";
		string TrinketIDBoom = "IlVanticanoBOOM";
		if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite)
		{
			// Acts when a white bishop-type piece moves onto a tile still holding another white
			// bishop-type piece.
			if (piece.PieceName == "Bishop" || piece.PieceName == "DragonBishop" || piece.PieceName == "Archbishop")
			{
				TileInfo originTile = GameObject.Find("/Board/" + from.Trim().ToUpper()).GetComponent<TileInfo>();
				TileInfo targetTile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();

				PieceInfo pieceOne = piece;
				PieceInfo pieceTwo = targetTile.PieceOccupied;

				if (pieceTwo != null)
				{
					if (pieceTwo.isWhite)
					{
						if (pieceTwo.PieceName == "Bishop" || pieceTwo.PieceName == "DragonBishop" || pieceTwo.PieceName == "Archbishop")
						{
							List<TileInfo> TileAffected = new List<TileInfo>();

							if (gameHandler.TrinketInv.Contains(TrinketIDBoom))
							{
								// With BOOM, the affected area is the union of both tiles'
								// neighbours, each tile listed once.
								foreach (TileInfo Tile in originTile.AdjacentTiles)
								{
									if (!TileAffected.Contains(Tile))
									{
										TileAffected.Add(Tile);
									}
								}

								foreach (TileInfo Tile in targetTile.AdjacentTiles)
								{
									if (!TileAffected.Contains(Tile))
									{
										TileAffected.Add(Tile);
									}
								}
							}

							else
							{
								// Without BOOM, the two squares to the right of the left-hand
								// bishop are cleared, which are the two pawns in the frame, whichever
								// bishop moves.
								TileInfo leftTile = string.CompareOrdinal(originTile.name, targetTile.name) < 0 ? originTile : targetTile;
								TileAffected.Add(leftTile.MiddleRight);
								TileAffected.Add(leftTile.MiddleRight.MiddleRight);
							}

							// Each removed piece first adds its value to Coins; with BOOM it is
							// removed after a second, without BOOM at once.
							foreach (TileInfo Tile in TileAffected)
							{
								if (Tile.PieceOccupied != null)
								{
									gameHandler.Coins += Tile.PieceOccupied.value;

									if ((gameHandler.TrinketInv.Contains(TrinketIDBoom)))
									{
										StartCoroutine(WaitAndDestroy(1.0f, Tile.PieceOccupied.gameObject));
									}
									else
									{
										Destroy(Tile.PieceOccupied.gameObject);
									}
								}
							}

							// The doubling applies to the whole coin total, including coins held
							// before this move.
							gameHandler.Coins = gameHandler.Coins * 2;
							gameHandler.updateCoinDisplay();

							// Both tiles are cleared before moving so MovePieceToTile does not
							// find the square still occupied. The partner takes the origin, so the
							// two bishops trade squares.
							pieceOne.CurrentTile = null;
							pieceTwo.CurrentTile = null;

							pieceTwo.MovePieceToTile(originTile.name);

							if ((gameHandler.TrinketInv.Contains(TrinketIDBoom)))
							{

								// The effects appear one second later at the two bishops'
								// positions as read here; both bishops are then removed as well.
								StartCoroutine(Explode(pieceOne.transform.position));
								StartCoroutine(Explode(pieceTwo.transform.position));

								StartCoroutine(WaitAndDestroy(1.0f, pieceOne.gameObject));
								StartCoroutine(WaitAndDestroy(1.0f, pieceTwo.gameObject));

							}





						}
					}
				}
			}
		}
	}



	void Minefield_Init()
	{
		string TrinketID = "Minefield";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			int TrinketCount = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count();

			// Each copy rolls 1 to 100 and arms the mine on 35 or less; the loop stops at the
			// first success, so with two copies the chance is 1 - 0.65 × 0.65 = 57.75%.
			for (int i = 1; i <= TrinketCount; i++)
			{
				int RandomValue = gameHandler.r.Next(1, 101);
				gameHandler.randomCount++;
				if (RandomValue <= 35)
				{
					sfx.clip = MinefieldNotification;
					sfx.Play();
					MinefieldActive = true;
					break;
				}
			}
		}
	}

	void Minefield(string to, PieceInfo piece)
	{
		string TrinketID = "Minefield";
		if (gameHandler.TrinketInv.Contains(TrinketID) && MinefieldActive)
		{
			// Disarmed on the first move reported after arming, whether or not the tile is
			// occupied.
			MinefieldActive = false;
			TileInfo targetTile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();

			if (targetTile.PieceOccupied != null)
			{
				// Every piece on an adjacent tile, of either colour, pays its value into Coins and
				// is removed after one second.
				foreach (TileInfo tile in targetTile.AdjacentTiles)
				{
					if (tile.PieceOccupied != null)
					{
						gameHandler.Coins += tile.PieceOccupied.value;
						StartCoroutine(WaitAndDestroy(1.0f, tile.PieceOccupied.gameObject));
					}
				}

				StartCoroutine(Explode(targetTile.PieceOccupied.transform.position));
				// The moving piece is removed too, while the explosion plays at the destination
				// occupant's position.
				StartCoroutine(WaitAndDestroy(1.0f, piece.gameObject));
			}
		}
	}

	void ICBM_Init()
	{
		string TrinketID = "ICBM";

		if (gameHandler.TrinketInv.Contains(TrinketID))
		{

			// Checked only on White's turn when FullMoves is exactly 8; a white queen or amazon
			// still on D1 arms the flag.
			if (gameHandler.FullMoves == 8)
			{
				var pieces = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
				foreach (PieceInfo pieceCheck in pieces)
				{
					if (pieceCheck.PieceName == "Queen" || pieceCheck.PieceName == "Amazon")
					{
						if (pieceCheck.CurrentTile.name == "D1" & pieceCheck.isWhite)
						{
							ExplosiveQueen = true;
							sfx.clip = ICBMNotification;
							sfx.Play();
							break;
						}
					}
				}
			}
		}
	}

	void ICBM(string to, PieceInfo piece)
	{
		string TrinketID = "ICBM";
		if (gameHandler.TrinketInv.Contains(TrinketID) && ExplosiveQueen)
		{
			// Cleared before the piece checks, so any move, even one not made by a queen, uses up
			// the armed state.
			ExplosiveQueen = false;
			if (piece.PieceName == "Queen" || piece.PieceName == "Amazon")
			{
				if (piece.isWhite)
				{
					TileInfo targetTile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
					if (targetTile.PieceOccupied != null)
					{
						// Same blast as Minefield: adjacent pieces pay out and are removed after a
						// second, then the moving queen is removed.
						foreach (TileInfo tile in targetTile.AdjacentTiles)
						{
							if (tile.PieceOccupied != null)
							{
								gameHandler.Coins += tile.PieceOccupied.value;
								StartCoroutine(WaitAndDestroy(1.0f, tile.PieceOccupied.gameObject));
							}
						}

						StartCoroutine(Explode(targetTile.PieceOccupied.transform.position));
						StartCoroutine(WaitAndDestroy(1.0f, piece.gameObject));
					}
				}
			}
		}
	}

	void Royal_Affair()
	{
		string TrinketID = "Royal_Affair";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			// Only the first white king found is checked; every path below ends with break.
			var pieces = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
			foreach (PieceInfo pieceCheck in pieces)
			{
				if (pieceCheck.isWhite && pieceCheck.PieceName == "King")
				{
					List<TileInfo> AdjTiles = pieceCheck.CurrentTile.AdjacentTiles;

					bool QueenCheck = false;

					foreach (TileInfo tile in AdjTiles)
					{
						if (tile.PieceOccupied != null)
						{
							PieceInfo adjPiece = tile.PieceOccupied;

							if ((adjPiece.PieceName == "Queen" || adjPiece.PieceName == "Amazon") && adjPiece.isWhite)
							{
								QueenCheck = true;
							}
						}
					}

					// With a white queen or amazon next to the king on ten moves in a row, the
					// count goes from 1 to 10, and on the eleventh it resets to 0. A move with no
					// such queen next to the king also resets it.
					if (QueenCheck)
					{
						if (Royal_Affair_Count < 10)
						{
							Royal_Affair_Count++;
							break;
						}
					}

					if (QueenCheck && Royal_Affair_Count == 10)
					{
						Royal_Affair_Count = 0;
						break;
					}


					if (QueenCheck)
					{
						break;
					}

					Royal_Affair_Count = 0;
					break;
				}
			}
		}
	}

	void Anal_Beads(string bestMove, bool Bypass)
	{
		string TrinketID = "Anal_Beads";
		if (gameHandler.TrinketInv.Contains(TrinketID))
		{
			// On even full moves, a bestMove such as "e2e4" gives from "e2" and to "e4", and a
			// marker is placed 0.077 above each of the two tiles.
			if (((gameHandler.FullMoves % 2) == 0) && !Bypass)
			{
				Regex rg = new Regex(@"([a-h]\d)");
				MatchCollection matchList = rg.Matches(bestMove);
				string from = matchList[0].ToString();
				string to = matchList[1].ToString();

				TileInfo fromTile = GameObject.Find("/Board/" + from.ToUpper().Trim()).GetComponent<TileInfo>();
				TileInfo toTile = GameObject.Find("/Board/" + to.ToUpper().Trim()).GetComponent<TileInfo>();

				GameObject bestMoveArrow = Instantiate(BestMovePrefab);
				GameObject bestMoveArrowTwo = Instantiate(BestMovePrefab);

				bestMoveArrow.transform.position = fromTile.transform.position + gameHandler.Vector3New(0.0f, 0.077f, 0.0f);
				bestMoveArrowTwo.transform.position = toTile.transform.position + gameHandler.Vector3New(0.0f, 0.077f, 0.0f);

				BestMove.Add(bestMoveArrow);
				BestMove.Add(bestMoveArrowTwo);
			}

			else
			{
				// Odd full moves or the Bypass call from OnPieceMoves remove every marker; ToArray
				// takes a snapshot of the list before destroying.
				if (((gameHandler.FullMoves % 2) != 0) || Bypass)
				{
					foreach (GameObject bMoves in BestMove.ToArray())
					{
						Destroy(bMoves);
					}

					BestMove.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Delayed Destroy; every caller in this class passes 1.0, the same as Explode's first wait.
	/// </summary>
	IEnumerator WaitAndDestroy(float Time, GameObject obj)
	{
		yield return new WaitForSeconds(Time);
		Destroy(obj);
	}

	/// <summary>
	/// Waits one second, plays the particles and sound at pos, then removes the effect object three
	/// seconds later.
	/// </summary>
	IEnumerator Explode(Vector3 pos)
	{
		yield return new WaitForSeconds(1.0f);

		GameObject explosion = Instantiate(ExplosionPrefab);
		explosion.transform.position = pos;
		explosion.GetComponent<ParticleSystem>().Play();
		explosion.GetComponent<AudioSource>().Play();

		yield return new WaitForSeconds(3.0f);
		Destroy(explosion);
	}

}
