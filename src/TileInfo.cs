using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A square of the board, named by its file and rank (for example E4) under /Board.
/// </summary>
public class TileInfo : MonoBehaviour
{
	public List<TileInfo> AdjacentTiles = new List<TileInfo>();
	public TileInfo MiddleRight;

	/// <summary>
	/// The piece under /Pieces whose CurrentTile is this tile, or null.
	/// </summary>
	public PieceInfo PieceOccupied
	{
		get { return GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>().FirstOrDefault(piece => piece.CurrentTile == this); }
	}

	/// <summary>
	/// Finds the neighbours from the tile's own name: up to eight around it, and the one a file to
	/// the right (none on the H file).
	/// </summary>
	void Start()
	{
		for (int file = name[0] - 1; file <= name[0] + 1; file++)
		{
			for (int rank = name[1] - 1; rank <= name[1] + 1; rank++)
			{
				GameObject tile = GameObject.Find("/Board/" + (char)file + (char)rank);
				if (tile != null && tile != gameObject)
				{
					AdjacentTiles.Add(tile.GetComponent<TileInfo>());
				}
			}
		}

		MiddleRight = GameObject.Find("/Board/" + (char)(name[0] + 1) + name[1])?.GetComponent<TileInfo>();
	}
}
