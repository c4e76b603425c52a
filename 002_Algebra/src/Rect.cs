/*
 * Plain data holder returned by CreateRect, carrying two string values through X and Y with no
 * validation or parsing.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Activation;

namespace Algebra
{
    public class Rect
    {
        private string x;
        private string y;

        public string X
        {
            get { return x; }
            set { x = value; }
        }

        public string Y
        {
            get { return y; }
            set { y = value; }
        }

    }
}
