/*
 * News item with id and date; GetHeader and GetBody build keys such as TBL_NEWS_000007_HEADER for
 * id 7, or empty for ids not above zero.
 */
namespace Logic
{
	public class News : AbstractData
	{
		[PropertyBinder]		public int id;
		[PropertyBinder]		public long date;

		public News() : base()
		{
		}
		
	    public string GetHeader()
	    {
	    	return (id > 0) ? string.Format("TBL_NEWS_{0:D6}_HEADER", id) : string.Empty;
	    }
	    
	    public string GetBody()
	    {
	    	return (id > 0) ? string.Format("TBL_NEWS_{0:D6}_BODY", id) : string.Empty;
	    }

		public override int getId()
		{
			return id;
		}
	}
}
