/*
 * Declares a callback delegate type that receives one result string.
 */
namespace Common
{
    public delegate void callPHPDelegate(string json_result);
}
