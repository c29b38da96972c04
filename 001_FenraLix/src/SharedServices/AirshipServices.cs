/*
 * Exposes the Airship SDK's current channel ID through IAirshipServices, reading it afresh from
 * Airship.Instance on every property access.
 */
using UrbanAirship.NETStandard;

namespace FenraLix.SharedServices
{
    public class AirshipServices : IAirshipServices
    {

        #region Public Properties

        public string ChannelIdentifer
        {
            get
            {
                return GetChannelId();
            }
        }

        #endregion Public Properties

        #region Private Methods

        private string GetChannelId()
        {
            return Airship.Instance.ChannelId;
        }

        #endregion Private Methods
    }
}
