using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece on the board, a child of /Pieces. value is the coins it pays when an effect removes it.
/// </summary>
public class PieceInfo : MonoBehaviour
{
	public string PieceName;
	public bool isWhite;
	public int value;
	public List<TileInfo> AvailibleMoves = new List<TileInfo>();
	public TileInfo CurrentTile;

	/// <summary>
	/// Takes a piece standing on the tile off the board (a capture), then stands on the tile.
	/// </summary>
	public void MovePieceToTile(string tileName)
	{
		TileInfo tile = GameObject.Find("/Board/" + tileName).GetComponent<TileInfo>();
		if (tile.PieceOccupied != null)
		{
			Destroy(tile.PieceOccupied.gameObject);
		}

		CurrentTile = tile;
		transform.position = tile.transform.position;
	}
}
