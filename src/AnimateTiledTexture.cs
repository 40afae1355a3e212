/*
 * Plays a sprite-sheet animation by moving the main texture of a shared material across a grid of
 * tiles. Start shrinks the texture scale to one tile and works out the frame count. Each Update
 * runs a countdown timer, steps the frame index according to the mode, turns the index into a
 * column and row, and sets the texture offset to that tile. Because the material is shared, every
 * renderer that uses it shows the same frame.
 */
using UnityEngine;

class AnimateTiledTexture : MonoBehaviour 
{
	public int   columns = 2;
	public int   rows = 2;
	public enum  Mode {Stop=0, Loop=1, Bounce=2};
	public Mode  mode = Mode.Loop;
	public bool  animating = true;
	public float framesPerSecond = 10;
	
	public enum Order { RowsFirst = 0, ColumnsFirst = 1};
	public Order order;
	
	public int index = 0;
	public int frames = 0;
	
	private float timeToNextFrame = 0;
	private int inc = 1;
	
	void Start()
	{
		Vector2 size = new Vector2(1.0f / columns, 1.0f / rows);
		GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", size);
		
		// A frame count of zero or less means every tile is used, so a 4 by 2 grid gives 8 frames.
		if (frames <= 0)
		{
			frames = columns * rows;
		}
	}

    void Update () 
    {
		if (animating)
		{		
			timeToNextFrame -= Time.deltaTime;
	
			if (timeToNextFrame < 0.0f)
			{
				// Adding one period, rather than resetting the timer, keeps the leftover time, so
				// the average rate holds even when frame times vary.
				timeToNextFrame += (1.0f / framesPerSecond);

				if (mode != Mode.Bounce)
				{
					inc = 1;
				}

				index += inc;
				
				// Only Bounce moves backwards, so only Bounce can go below zero; it turns around
				// at frame 1 because frame 0 was just shown.
				if (index < 0)
				{
					index = 1;
					inc = 1;
				}
					
				// With 4 frames, Loop plays 0,1,2,3,0 and Stop holds frame 3 and stops. Bounce
				// turns 4 into 2 and reverses, which gives 0,1,2,3,2,1,0,1.
				if (index > frames - 1)
				{
					if (mode == Mode.Stop)
					{
						index = frames - 1;
						animating = false;
					}
					if (mode == Mode.Loop)
					{
						index = 0;
					}
					if (mode == Mode.Bounce)
					{
						index = frames - 2;
						inc = -1;
					}
				}
				
				int columnIndex = 0;
				int rowIndex = 0;
				// ColumnsFirst walks along a row before going down. RowsFirst walks down a column:
				// in a 2 by 2 grid, index 3 gives row 1 and column 1.
				if (order == Order.ColumnsFirst)
				{
					columnIndex = index % columns;
					rowIndex    = index / columns;
				}
				else
				{
					rowIndex    = index % rows;
					columnIndex = index / rows;
				}
		     
				// Texture V grows upward, so row 0 is placed at the top: with 2 rows, row 0 gets a
				// V offset of 0.5 and row 1 gets 0.
				Vector2 offset = new Vector2((float)columnIndex / columns, 1 - (rowIndex + 1.0f) / rows);
				
				GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
			}
		}
   }
}
