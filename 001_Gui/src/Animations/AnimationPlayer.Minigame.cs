/*
 * Test harness for a mini-game board whose tokens are addressed on an 8×8 grid. The constructor
 * instantiates the board, constructs it, makes it visible and sets the zoom to 3. Update forwards
 * to the board. OnGUI lays out buttons of 120×17 in five columns, and each button starts one board
 * or token animation on randomly chosen cells, mostly with callbacks that only log. On repaint
 * OnGUI then draws the board below the buttons, using the transform passed in by the player.
 */
using UnityEngine;
using Animations;
using System;

namespace Animations
{
	public class MinigameTester:AnimTester
	{
		IMiniGameBoard mGame = null;
		public MinigameTester():base("Minigame")
		{
			mGame = IMiniGameBoard.Instantiate(true);
			mGame.Construct(false);
			mGame.Visible = true;
			mGame.Zoom = 3.0f;
		}
		public override void Update()
		{
			mGame.Update();
		}
		/// <summary>
		/// Tries up to 1000 random cells in 0..7 and returns the first token that passes isOK. When
		/// isOK is null, the first sampled cell is returned even if it holds null. After 1000
		/// misses it returns null.
		/// </summary>
		IToken RndToken(Func<IToken, bool> isOK = null)
		{
			var rng = new System.Random();
			for(int loop = 0; loop < 1000; loop++)
			{
				int sx = rng.Next(8), sy = rng.Next(8);
				var token = mGame.TokenAt(sx, sy);
				if (isOK == null || isOK(token))
					return token;
			}
			return null;
		}
		public override void OnGUI(Matrix2D transform)
		{
			Geom2d.Vector curPos = mPosition;
			float buttonWidth = 120;
			float buttonHeight = 17;
			if(GUI.Button(GuiRect(0,0,buttonWidth,buttonHeight), "swap"))
			{
				var rng = new System.Random();
				// Next(7) keeps sx and sy in 0..6, so the neighbour at +1 stays inside the 8-wide
				// board. dir 1 picks the cell to the right (sx+1, sy). dir 0 picks the cell below
				// in index terms (sx, sy+1).
				int sx = rng.Next(7), sy = rng.Next(7);
				int dir = rng.Next(2);
				int odir = 1 - dir;
				var token1 = mGame.TokenAt(sx, sy);
				var token2 = mGame.TokenAt(sx + dir, sy + odir);

				if (token1 != null && token2 != null)
				{
					token1.Swap(token2, 0.5f, delegate() { Debug.Log("DONE"); });
				}
			}
			if(GUI.Button(GuiRect(buttonWidth, 0, buttonWidth, buttonHeight), "reduce"))
			{
				mGame.ReduceBoard(0.5f, delegate() { Debug.Log("Reduced");});
			}
			if(GUI.Button(GuiRect(buttonWidth * 2, 0, buttonWidth, buttonHeight), "move&destroy"))
			{
				var rng = new System.Random();
				int sx = rng.Next(8), sy = rng.Next(8);
				// The offsets are the centre cell and its four orthogonal neighbours. Each token
				// moves to the centre and is destroyed over 0.5.
				int [][] cells = new int[][]{new int[]{0, 0}, new int[]{-1, 0}, new int[]{+1, 0}, new int[]{0, -1}, new int [] {0, +1}};
				for(int i = 0; i < cells.Length; i++)
				{
					int cx = sx + cells[i][0];
					int cy = sy + cells[i][1];

					// Drops offsets that leave the board. For example, sx = 0 skips the (-1, 0)
					// neighbour.
					if (cx >= 0 && cx < 8 && cy >= 0 && cy < 8)
					{
						var token = mGame.TokenAt(cx, cy);
						if (token != null)
							token.MoveToAndDestroy(sx, sy, 0.5f, null);
					}
				}
				
			}
			if(GUI.Button(GuiRect(buttonWidth * 3, 0, buttonWidth, buttonHeight), "shakeH")) 
			{
				mGame.Shake(false, 0.8f, delegate() { Debug.Log("Shaked H"); });
			}
			if(GUI.Button(GuiRect(buttonWidth*4, 0, buttonWidth, buttonHeight), "shakeV")) 
			{
				mGame.Shake(true, 0.8f, delegate() { Debug.Log("Shaked V"); });
			}
			if(GUI.Button(GuiRect(0, buttonHeight, buttonWidth, buttonHeight), "Dropdown"))
			{
				mGame.FallDown(196, 0.1f, delegate { Debug.Log("Dropdown"); });
			}
			if(GUI.Button(GuiRect(buttonWidth, buttonHeight, buttonWidth, buttonHeight), "Highlight"))
			{
				var token = RndToken();
				if (token != null)
					token.Highlighted = !token.Highlighted;
			}
			if(GUI.Button(GuiRect(buttonWidth*2, buttonHeight, buttonWidth, buttonHeight), "Destroy"))
			{
				var token = RndToken();
				if (token != null)
					token.Destroy(delegate { Debug.Log("Destroyed"); });
			}
			if(GUI.Button(GuiRect(buttonWidth*3, buttonHeight, buttonWidth, buttonHeight), "Change Type"))
			{
				// Only non-null tokens that are not SILVER, GOLD or GEAR can change type.
				var token = RndToken(tk => (tk != null && tk.Type != IMiniGameBoard.TokenType.SILVER && tk.Type != IMiniGameBoard.TokenType.GOLD && tk.Type != IMiniGameBoard.TokenType.GEAR));
				if (token != null)
				{
					// The new type follows checkerboard parity. A token at (3, 4) has an odd sum
					// of 7 and becomes BLUE, while (2, 4) becomes RED.
					IMiniGameBoard.TokenType type = (((token.X + token.Y) % 2) == 0) ? IMiniGameBoard.TokenType.RED : IMiniGameBoard.TokenType.BLUE; 
					token.ChangeType(type, 0.3f, delegate { Debug.Log("Changed"); });
				}
			}
			if(GUI.Button(GuiRect(buttonWidth*4, buttonHeight, buttonWidth, buttonHeight), "DestroyBoard"))
			{
				mGame.DestroyBoard(196, delegate { Debug.Log("Destroy Board"); });
			}
			if(GUI.Button(GuiRect(0, buttonHeight*2, buttonWidth, buttonHeight), "shift&swap"))
			{
				var rng = new System.Random();
				int sx = rng.Next(7), sy = rng.Next(7);
				int dir = rng.Next(2);
				int odir = 1 - dir;
				var token1 = mGame.TokenAt(sx, sy);
				var token2 = mGame.TokenAt(sx + dir, sy + odir);

				if (token1 != null && token2 != null)
				{
					// The shift is perpendicular to the swap axis, with opposite signs on the two
					// tokens. A horizontal swap (dir 1) gives (0, 10) and (0, -10). A vertical
					// swap (dir 0) gives (10, 0) and (-10, 0).
					token1.TemporalShift = new Geom2d.Vector(10 * (1 - dir), 10 * (1 - odir));
					token2.TemporalShift = new Geom2d.Vector(-10 * (1 - dir), -10 * (1 - odir));
					token1.Swap(token2, 0.5f, delegate() { Debug.Log("DONE"); });
				}
			}
			if(GUI.Button(GuiRect(buttonWidth, buttonHeight*2, buttonWidth, buttonHeight), "shift&reset"))
			{
				var token = RndToken();
				if (token != null)
				{
					// A random offset in [-10, 10) on each axis, then eased back to zero over a
					// duration of 1.
					token.TemporalShift = new Geom2d.Vector(UnityEngine.Random.value * 20 - 10, UnityEngine.Random.value * 20 - 10);
					token.ResetTemporalShift(1, null);
				}
			}
			if (GUI.Button(GuiRect(buttonWidth*2, buttonHeight*2, buttonWidth, buttonHeight), "select"))
			{
				var token = RndToken();
				if (token != null)
					token.SetSelect(true, delegate { Debug.Log("SELECTED"); });
			}
			if (GUI.Button(GuiRect(buttonWidth*3, buttonHeight*2, buttonWidth, buttonHeight), "kill&drop")) {
				var rng = new System.Random();
				int sx = rng.Next(8), sy = rng.Next(8);
				int [][] cells = new int[][]{new int[]{0, 0}, new int[]{-1, 0}, new int[]{+1, 0}, new int[]{0, -1}, new int [] {0, +1}};
				for (int i = 0; i < cells.Length; i++)
				{
					int cx = sx + cells[i][0];
					int cy = sy + cells[i][1];

					if (cx >= 0 && cx < 8 && cy >= 0 && cy < 8)
					{
						var token = mGame.TokenAt(cx, cy);
						if (token != null)
							token.MoveToAndDestroy(sx, sy, 2, null);
					}
				}
				// FallDown starts in the same click, while the 2-long move-and-destroy animations
				// have only just begun.
				mGame.FallDown(196, 0, null);
			}
			curPos.x = curPos.x;
			// Places the board 60 units below the three rows of buttons.
			curPos.y += buttonHeight * 3 + 60;
			if (Event.current.type.Equals(EventType.Repaint))
			{
				transform *= Matrix2D.Translate(curPos.x-Screen.width/2, curPos.y-Screen.height/2);
				mGame.PrepareGeometry(transform);
				mGame.Draw(null);
			}
		}
	}
}
