/*
 * Type tags for storage entries, covering file and folder containers and string and numeric
 * values; value 2 is unassigned.
 */
namespace Storage
{
    public enum eStags
    {
        eSTAG_UNKNOWN = -1,
        eSTAG_FILE,
        eSTAG_FOLDER,
        eSTAG_STR = 3,
        eSTAG_INT,
        eSTAG_UINT,
        eSTAG_FLOAT,
        eSTAG_DOUBLE,
        eSTAG_INT64,
        eSTAG_UINT64,
        /// <summary>
        /// eSTAG_MAX is 10, one past eSTAG_UINT64 at 9.
        /// </summary>
        eSTAG_MAX
    }
}
