/*
 * Keeps static tables of 2D matrices and color transforms decoded by LoadFromData from three
 * Base64 strings. A short id table maps each matrix index to a color transform, and GetCTransform
 * follows that mapping.
 */
namespace Animations {
public class TransformsDB
{
	public TransformsDB() {}

// === Static data
	static private Matrix2D[]     mGTransforms = null;
	static private short[]        mCId;
	static private ColorTransform[] mCTransforms;
	static public  Matrix2D GetGTransform(int id) {return mGTransforms[id];}
	static public  ColorTransform GetCTransform(int id) {id = mCId[id]; return mCTransforms[id];}
	
	static public void LoadFromData(string vGeometryBytes, string vColorIdBytes, string vColorBytes)
	{
		float[] geometryBuffer = Base64.Unpack<float>(vGeometryBytes);
		short[] cIndexesBuffer = Base64.Unpack<short>(vColorIdBytes);
		float[] cBuffer        = Base64.Unpack<float>(vColorBytes);
		// The id buffer sets the matrix count. The geometry buffer is read at six floats per
		// matrix and the color buffer at eight per transform, so 16 color floats give 2
		// transforms.
		int matrixCount = cIndexesBuffer.Length;
		int cTransformCount = cBuffer.Length / 8;
		
		mGTransforms = new Matrix2D[matrixCount];
		mCId = new short[matrixCount];
		mCTransforms = new ColorTransform[cTransformCount];
		
		// == from byte arrays to transforms
		int offset = 0;
		for(int i = 0; i < matrixCount; ++i, offset+=6)
		{
			mGTransforms[i] = new Matrix2D(
				geometryBuffer[offset+0],
				geometryBuffer[offset+1],
				geometryBuffer[offset+2],
				geometryBuffer[offset+3],
				geometryBuffer[offset+4],
				geometryBuffer[offset+5]);
		}
		for(int i = 0; i < matrixCount; ++i)
		{
			mCId[i] = cIndexesBuffer[i];
		}
		offset = 0;
		for(int i = 0; i < cTransformCount; ++i, offset+=8)
		{
			mCTransforms[i].FromArray(cBuffer, offset);
		}
	}
}
}
