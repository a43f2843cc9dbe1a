/*
 * Treats a ResponseStatus as success only when its underlying value is above zero.
 */
namespace GooglePlayGames.BasicApi
{
    public class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status) {
            return status > 0;
        }
    }
}
