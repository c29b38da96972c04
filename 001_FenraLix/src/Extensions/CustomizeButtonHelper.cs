using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FenraLix.Core;
using FenraLix.Enums;
using FenraLix.Models;
using FenraLix.Persistence;

namespace FenraLix.Extensions
{
    /// <summary>
    /// The app pages a user may put on the three home buttons, and the three buttons chosen.
    /// </summary>
    public static class CustomizeButtonHelper
    {
        private const string FillerId = "XX";

        /// <summary>
        /// The customisable pages of the user's menu, in menu order. As in the More menu, only the
        /// U cohort can be off campus, and "AS" is for the U cohort only.
        /// </summary>
        public static async Task<List<AppPageModel>> GetAvailCustomButtons(ICacheHelper cacheHelper, string cohortFlag, bool onCampus, bool refresh)
        {
            var isU = cohortFlag == StudentEnrolmentType.U.ToString();
            var menuOnCampus = !isU || onCampus;
            var pages = await cacheHelper.GetAppPages($"app_pages_{menuOnCampus}_{App.GlobalInitData?.CurrentUserId}",
                menuOnCampus, App.GlobalInitData?.LoggedInUser?.Username, refresh);

            return Mapper.Map<List<AppPageModel>>(pages ?? new List<Model.Models.AppPageDataModel>())
                .Where(x => x.CustomizableBtn && x.GroupName != "Hidden" && (isU || x.Id != "AS"))
                .OrderBy(x => x.Order)
                .ToList();
        }

        /// <summary>
        /// The stored choice that is still available, filled up to three with "XX" buttons that
        /// open the customisation page.
        /// </summary>
        public static async Task<List<AppPageModel>> GetCustomHomeButtons(ICacheHelper cacheHelper, string cohortFlag, bool onCampus)
        {
            var available = await GetAvailCustomButtons(cacheHelper, cohortFlag, onCampus, false);
            var stored = await cacheHelper.GetCustomButtons(StorageKeys.CustomButtons) ?? new List<AppPageModel>();

            var buttons = stored
                .Where(x => x != null)
                .Select(x => available.FirstOrDefault(a => a.Id == x.Id))
                .Where(x => x != null)
                .Take(3)
                .ToList();

            while (buttons.Count < 3)
            {
                buttons.Add(new AppPageModel
                {
                    Id = FillerId,
                    Title = "Customise",
                    ShortTitle = "Customise",
                    PushPageModel = "CustomizationPageModel"
                });
            }

            return buttons;
        }
    }
}
