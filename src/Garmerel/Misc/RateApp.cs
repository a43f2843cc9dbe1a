/*
 * Lazily created singleton around a Java plugin class, whose static OpenMarket method is given a
 * hint message. The Java class is looked up on the first Instance access and kept in a static
 * field.
 */
using UnityEngine;

namespace Garmerel.Misc
{
    public class RateApp
    {
        private static RateApp instance;
        private static AndroidJavaClass javaClass;

        private RateApp()
        {
            Init();
        }

        public static RateApp Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RateApp();
                }

                return instance;
            }
        }

        private static void Init()
        {
            // Skips the lookup if the class is already held, so Init never creates it twice.
            if (javaClass != null)
                return;
            
            javaClass = new AndroidJavaClass("unity.pfplugins.com.rate.RateDelegate");
        }


        public void OpenMarket(string hintMsg)
        {
            javaClass.CallStatic("OpenMarket", hintMsg);
        }
    }
}
