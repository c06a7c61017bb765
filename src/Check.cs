unsafe partial class Module
{
	// The stage's collision map: 20 x 15 cells of 32 x 32 pixels, a byte of flags each (1: solid).
	public static byte[,]	Map = new byte[20, 15];

	/// <summary>
	/// Pixel offsets from (x, y) shift right by 5 to 32-pixel cells, edges inclusive; cells off the
	/// map add no flags.
	/// </summary>
	public static int	Check(int x, int y, int left, int top, int right, int bottom){
		int	flag = 0;
		for( int cy = (y+top)>>5; cy <= (y+bottom)>>5; cy++ ){
			for( int cx = (x+left)>>5; cx <= (x+right)>>5; cx++ ){
				if( cx >= 0 && cx < 20 && cy >= 0 && cy < 15 ){
					flag |= Map[cx, cy];
				}
			}
		}
		return flag;
	}
}
