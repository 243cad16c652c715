/*
 * Checks that ViewNotificationCode.ToString turns each code into its description: the code's
 * words, capitalised and separated by spaces.
 */
using TeldeRen.Helpers;
using Xunit;

namespace TeldeRen.Tests
{
    public class NotificationCodeTests
    {
        [Fact]
        public void ViewNotificationCodesAreDescribedAsViewNotifications()
        {
            Assert.Equal("Application Startup Complete", NotificationCode.ViewNotificationCode.ToString(NotificationCode.ViewNotificationCode.ApplicationStartupComplete));
            Assert.Equal("Document Data Inserted", NotificationCode.ViewNotificationCode.ToString(NotificationCode.ViewNotificationCode.DocumentDataInserted));
        }
    }
}
