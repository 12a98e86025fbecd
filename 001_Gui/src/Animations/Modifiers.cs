/*
 * Modifiers that change how a piece of an animation is coloured or placed. TransparencyModifier
 * scales the alpha of a colour transform's Scale, while ColorModifier and BlendModeModifier just
 * carry a value. The TransformModifier family turns an incoming Matrix2D into a new one through
 * ApplyTo. The Replace kinds ignore the incoming matrix and return their own stored matrices. The
 * Change kinds combine their stored matrices with the incoming one.
 */
using Common;
using UnityEngine;

namespace Animations
{
	// <Modifier> tag
	public class IModifier
	{
	}	
	
	//definens cary modifier to applay
	//User::BlandingModifier	
	public class BlendModeModifier
	{
		private BlendMode		mBlending;
		
		public BlendModeModifier(BlendMode blending)
		{
			mBlending = blending;
		}
		
		public BlendMode Blending { get { return mBlending; } }
	}

    // User::TransparencyModifier
    public class TransparencyModifier : IModifier
    {
        
        //public object modifiers
        public TransparencyModifier(float fTransparency)
        {
            mTransparency = fTransparency;
        }

        /// <summary>
        /// Only the alpha of Scale is multiplied and Shift is untouched: alpha 0.8 with
        /// transparency 0.5 gives 0.4.
        /// </summary>
        public ColorTransform ApplyTo(ColorTransform color)
        {
            ColorTransform ret = color;
            Color c = ret.Scale;
            c.a *= mTransparency;
			ret.Scale = c;

            return ret;
        }

        //public properties
        public float Transparency
        {
            set { mTransparency = value; }
            get { return mTransparency; }
        }

        //private members
        private float mTransparency = 1.0f;
    }
	
	// User::ColorModifier
    public class ColorModifier : IModifier
    {
        private ColorTransform mColor;

        //public members
        public ColorModifier(ColorTransform color) { mColor = color; }

        //public properties
        public ColorTransform Color
        {
            get { return mColor; }
            set { mColor = value; }
        }
    }

	// User::TransformModifier
    public abstract class TransformModifier : IModifier
    {
		public abstract Matrix2D ApplyTo(ref Matrix2D transform);
    }
	
	// User::TransformReplaceModifier    
	public class TransformReplaceModifier : TransformModifier        
	{                
		protected  Matrix2D                        mTransform;                

		public TransformReplaceModifier(Matrix2D transform)                        
		{                                
			mTransform = transform;                        
		}
		
		/// <summary>
		/// Ignores the incoming transform and returns the stored matrix as it is.
		/// </summary>
		public override Matrix2D ApplyTo(ref Matrix2D transform)
		{
			return mTransform;
		}
		
		public Matrix2D Transform
		{
			get { return mTransform; }
			set { mTransform = value; }
		}
		
		public override string ToString()
		{
			return "TransformReplace:\n" + mTransform.ToNiceString();
		}
	}

    public class Transform2ReplaceModifier : TransformModifier
    {
		protected  Matrix2D						mTransform1;
		protected  Matrix2D						mTransform2;

		public Transform2ReplaceModifier(Matrix2D transform1, Matrix2D transform2)
		{
			mTransform1 = transform1;
			mTransform2 = transform2;
		}
		
		/// <summary>
		/// Ignores the incoming transform and returns mTransform2.Mult(mTransform1), with
		/// mTransform2 as the left operand.
		/// </summary>
		public override Matrix2D ApplyTo(ref Matrix2D transform)
		{
			return mTransform2.Mult(ref mTransform1);
		}
		
		public Matrix2D Transform1
		{
			get { return mTransform1; }
			set { mTransform1 = value; }
		}

		public Matrix2D Transform2
		{
			get { return mTransform2; }
			set { mTransform2 = value; }
		}
		
		public override string ToString()
		{
			return "Transform2Replace:\n" + mTransform1.ToNiceString() + "\n" + mTransform2.ToNiceString();
		}
	}

	//User::TransformChangeModifier    
	public class TransformChangeModifier : TransformModifier        
	{                
		protected  Matrix2D                        mTransform;                

		public TransformChangeModifier(Matrix2D transform)                        
		{                                
			mTransform = transform;                        
		}
		
		/// <summary>
		/// The stored matrix is the left operand of Mult and the incoming transform is the right
		/// one.
		/// </summary>
		public override Matrix2D ApplyTo(ref Matrix2D transform)
		{
			return mTransform.Mult(ref transform);
		}

		public Matrix2D Transform
		{
			get { return mTransform; }
			set { mTransform = value; }
		}
		
		public override string ToString()
		{
			return "TransformChage:\n" + mTransform.ToNiceString();
		}
	}


	// User::Transform2ChangeModifier
    public class Transform2ChangeModifier : TransformModifier
    {
		protected  Matrix2D						mTransform1;
		protected  Matrix2D						mTransform2;

		public Transform2ChangeModifier(Matrix2D transform1, Matrix2D transform2)
		{
			mTransform1 = transform1;
			mTransform2 = transform2;
		}
		
		/// <summary>
		/// Starts from mTransform2, then folds in mTransform1 and finally the incoming transform
		/// through MultBy. The order of folding is 2, 1, incoming.
		/// </summary>
		public override Matrix2D ApplyTo(ref Matrix2D transform)
		{
			Matrix2D t = mTransform2;
			t.MultBy(ref mTransform1);
			t.MultBy(ref transform);
			
			return t;
		}

		public Matrix2D Transform1
		{
			get { return mTransform1; }
			set { mTransform1 = value; }
		}

		public Matrix2D Transform2
		{
			get { return mTransform2; }
			set { mTransform2 = value; }
		}
	}
	
	// User::Transform3ChangeModifier
    public class Transform3ChangeModifier : Transform2ChangeModifier
	{
		protected  Matrix2D						mTransform3;
		
		public Transform3ChangeModifier(Matrix2D transform1, Matrix2D transform2, Matrix2D transform3) : base(transform1, transform2)
		{
			mTransform3 = transform3;
		}
		
		/// <summary>
		/// Extends the chain by one matrix: mTransform3 first, then mTransform2, mTransform1 and
		/// the incoming transform, each folded in with MultBy. It replaces the base ApplyTo rather
		/// than calling it.
		/// </summary>
		public override Matrix2D ApplyTo(ref Matrix2D transform)
		{
			Matrix2D t = mTransform3;
			t.MultBy(ref mTransform2);
			t.MultBy(ref mTransform1);
			t.MultBy(ref transform);
			
			return t;
		}

		public Matrix2D Transform3
		{
			get { return mTransform3; }
			set { mTransform3 = value; }
		}
	}

	
}
