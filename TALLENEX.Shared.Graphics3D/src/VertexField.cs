/*
 * Wraps an int mask of single-bit vertex attribute flags, combined with | or converted implicitly
 * from int.
 */
namespace TALLENEX.Shared.Graphics3D
{
	public struct VertexField
	{
		public const int POSITION = 0x00000001; 
		public const int NORMAL =   0x00000002; 
		public const int COLOR =    0x00000004;
		public const int UV0 =      0x00000008; 
		public const int UV1 =      0x00000010; 
		public const int ID =       0x00000020;

		int mMask;

		public VertexField(int mask)
		{
			mMask = mask;
		}

		public static implicit operator VertexField(int mask)
		{
			return new VertexField(mask);
		}

		public bool HasFields(int mask)
		{
			// True only if all requested bits are set: a stored mask of 1 checked against 3 gives
			// 1, so the result is false.
			return ((mMask & mask) == mask);
		}
	} 
}
