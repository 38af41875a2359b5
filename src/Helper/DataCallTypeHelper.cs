/*
 * Answers whether a given data call is the only remaining call of its refresh category in a list
 * of calls. Each public IsLast method first checks the call against a private category predicate,
 * then counts the list entries matching the same predicate, and returns true only when exactly one
 * matches. Most categories are a single enum value, but the network category spans several, and
 * the three WLAN configuration types belong to both the network and the Wi-Fi categories.
 */
using RouterGuard.Model.Enums;
using System.Collections.Generic;
using System.Linq;

namespace RouterGuard.Helper
{
    public static class DataCallTypeHelper
    {
        /// <summary>
        /// A call outside the category yields false without looking at the list. Otherwise only the
        /// count decides: [Log] gives true, [Log, Log] gives false, and an empty list gives false
        /// because the count is zero. The call itself is not looked up in the list, so it counts
        /// only if the caller left it there. A null list makes Count throw.
        /// </summary>
        public static bool IsLastRefreshLogCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshLogCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshLogCall(dc)) == 1;
        }

        public static bool IsLastRefreshMyFritzCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshMyFritzCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshMyFritzCall(dc)) == 1;
        }

        public static bool IsLastRefreshSecurityCheckCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshSecurityCheckCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshSecurityCheckCall(dc)) == 1;
        }

        public static bool IsLastRefreshUserInterfaceClientCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshUserInterfaceClientCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshUserInterfaceClientCall(dc)) == 1;
        }

        /// <summary>
        /// Uses the wider network category, so other member types count too. For NetDev with the
        /// list [NetDev, WSet], two entries match and the result is false. For Log with the list
        /// [Log], it is true.
        /// </summary>
        public static bool IsLastRefreshNetworkCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshNetworkCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshNetworkCall(dc)) == 1;
        }

        /// <summary>
        /// Any of the three WLAN configuration types counts, so WLANConfigurationClient with
        /// [WLANConfigurationClient2] returns true, while two WLAN entries in any mix give false.
        /// </summary>
        public static bool IsLastRefreshWifiCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshWifiCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshWifiCall(dc)) == 1;
        }

        public static bool IsLastRefreshUpdateInfoCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshUpdateInfoCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshUpdateInfoCall(dc)) == 1;
        }

        public static bool IsLastCallListCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshCallListCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshCallListCall(dc)) == 1;
        }

        public static bool IsLastCallBarringListCall(DataCallType callType, List<DataCallType> dataCallQueue)
        {
            if (!IsRefreshCallBarringListCall(callType))
            {
                return false;
            }

            return dataCallQueue.Count(dc => IsRefreshCallBarringListCall(dc)) == 1;
        }


        private static bool IsRefreshLogCall(DataCallType callType)
        {
            return callType == DataCallType.Log;
        }

        private static bool IsRefreshMyFritzCall(DataCallType callType)
        {
            return callType == DataCallType.MyFritz;
        }

        private static bool IsRefreshSecurityCheckCall(DataCallType callType)
        {
            return callType == DataCallType.SecurityCheck;
        }

        private static bool IsRefreshUserInterfaceClientCall(DataCallType callType)
        {
            return callType == DataCallType.UserInterfaceClient;
        }

        private static bool IsRefreshUpdateInfoCall(DataCallType callType)
        {
            return callType == DataCallType.Info;
        }

        /// <summary>
        /// Log, WSet, NetDev and the three WLAN configuration types form the network category;
        /// every other value falls through the switch to false.
        /// </summary>
        private static bool IsRefreshNetworkCall(DataCallType callType)
        {
            switch (callType)
            {
                case DataCallType.Log:
                case DataCallType.WSet:
                case DataCallType.NetDev:
                case DataCallType.WLANConfigurationClient:
                case DataCallType.WLANConfigurationClient2:
                case DataCallType.WLANConfigurationClient3:
                    return true;
            }

            return false;
        }

        private static bool IsRefreshWifiCall(DataCallType callType)
        {
            return callType == DataCallType.WLANConfigurationClient ||
                    callType == DataCallType.WLANConfigurationClient2 ||
                    callType == DataCallType.WLANConfigurationClient3;
        }

        private static bool IsRefreshCallListCall(DataCallType callType)
        {
            return callType == DataCallType.CallListClient;
        }

        private static bool IsRefreshCallBarringListCall(DataCallType callType)
        {
            return callType == DataCallType.CallBarringListClient;
        }
    }
}
