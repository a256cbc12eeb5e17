/*
 * Adds a user token to a web address as a query parameter, or returns the address unchanged when
 * there is no token.
 */
using System.Text;

namespace CmTray
{
    public class WebLinkUtility
    {
        static public string WebParamUserToken = "usertoken";
        static public string WebWithUserToken(string strWeb, string strUserToken)
        {
            string strUrl = null;

            if (strUserToken == "" || strUserToken == null)
            {
                strUrl = strWeb;
            }
            else
            {
                StringBuilder oUrl = new StringBuilder();
                // Example: "page" with token "abc" gives "page?usertoken=abc"; the token is
                // inserted exactly as given.
                oUrl.AppendFormat("{0}?{1}={2}", strWeb, WebParamUserToken, strUserToken);

                strUrl = oUrl.ToString();
            }

            return strUrl;
        }
    }
}
