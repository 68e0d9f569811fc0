using GALVOVEL.Functions;
using GALVOVEL.Utils;

namespace GALVOVEL.Functions
{
	public class PushNotificationFunctions : Singleton<PushNotificationFunctions>
    {
        /// <summary>
        /// 서버로 부터 AndroidPushFunction 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        public AndroidPushFunction Android { get; private set; }

        /// <summary>
        /// 서버로 부터 IOSPushFunction 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        public IOSPushFunction IOS { get; private set; }

        /// <summary>
        /// Both properties are set once to the shared singleton instances, so they point to the
        /// same objects that GetInstance returns.
        /// </summary>
        public PushNotificationFunctions()
        {
            Android = AndroidPushFunction.GetInstance;
            IOS = IOSPushFunction.GetInstance;
        }
    }
}
