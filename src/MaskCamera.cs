using UnityEngine;

/// <summary>
/// The paint coverage of the level: a grid of cells over the level's ground (x/z), marked where a brush passes.
/// </summary>
public class MaskCamera : MonoBehaviour
{
	public Vector3 areaCenter = Vector3.zero;
	public Vector2 areaSize = new Vector2(100f, 100f);
	public float cellSize = 1f;

	private bool[] cells;
	private int columns;
	private int rows;
	private int painted;

	void Awake()
	{
		columns = Mathf.Max(1, Mathf.CeilToInt(areaSize.x / cellSize));
		rows = Mathf.Max(1, Mathf.CeilToInt(areaSize.y / cellSize));
		cells = new bool[columns * rows];
	}

	/// <summary>
	/// Painted share of the level's cells, 0 to 100.
	/// </summary>
	public float PercentCompleted {
		get { return cells == null ? 0f : painted * 100f / cells.Length; }
	}

	/// <summary>
	/// Marks the cells whose centres lie inside the brush ellipse (brushSize: width in x, depth in z), and always
	/// the cell under the brush's centre.
	/// </summary>
	public void UpdateGrid(Vector3 position, Vector2 brushSize)
	{
		float minX = areaCenter.x - areaSize.x * 0.5f;
		float minZ = areaCenter.z - areaSize.y * 0.5f;
		float rx = Mathf.Max(brushSize.x * 0.5f, 0.0001f);
		float rz = Mathf.Max(brushSize.y * 0.5f, 0.0001f);

		Paint(Mathf.FloorToInt((position.x - minX) / cellSize), Mathf.FloorToInt((position.z - minZ) / cellSize));

		int x0 = Mathf.Max(0, Mathf.FloorToInt((position.x - rx - minX) / cellSize));
		int x1 = Mathf.Min(columns - 1, Mathf.FloorToInt((position.x + rx - minX) / cellSize));
		int z0 = Mathf.Max(0, Mathf.FloorToInt((position.z - rz - minZ) / cellSize));
		int z1 = Mathf.Min(rows - 1, Mathf.FloorToInt((position.z + rz - minZ) / cellSize));
		for (int z = z0; z <= z1; z++) {
			float dz = (minZ + (z + 0.5f) * cellSize - position.z) / rz;
			for (int x = x0; x <= x1; x++) {
				float dx = (minX + (x + 0.5f) * cellSize - position.x) / rx;
				if (dx * dx + dz * dz <= 1f) {
					Paint(x, z);
				}
			}
		}
	}

	void Paint(int x, int z)
	{
		if (x < 0 || z < 0 || x >= columns || z >= rows || cells[z * columns + x]) {
			return;
		}
		cells[z * columns + x] = true;
		painted++;
	}
}
