/*
 * Builds the app's single static AutoMapper configuration, which copies server data models into
 * DTOs and into the display models the app works with. SetUp passes one callback to
 * Mapper.Initialize. Each CreateMap inside it pairs a source type with a destination type, and
 * members with matching names are copied without further setup. A few maps add member rules: the
 * exam flag, the fee amount and the fee date arrive as strings and are parsed here, and a missing
 * student is replaced by an empty object. Static Mapper.Map calls work only after SetUp has run.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using AutoMapper;
using FenraLix.Model.DTO;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;

namespace FenraLix.Configuration
{
    public static class ModelMapping
    {
        public static void SetUp()
        {
            // Mapper.Initialize sets the whole static configuration at once, so calling SetUp
            // again replaces every map rather than adding to them.
            Mapper.Initialize(cfg => {
                // Members map by their whole names. Splitting names to flatten nested members
                // makes AutoMapper search LINQ's extension methods, which fails on newer runtimes.
                cfg.DestinationMemberNamingConvention = new WholeNameConvention();

                cfg.CreateMap<UserTypeModel, UserTypeDto>();

                cfg.CreateMap<EmulateModel, EmulateDto>();

                cfg.CreateMap<VersionModel, VersionDto>();

                cfg.CreateMap<ClassDataModel, ClassDataDto>();
                // ClassDataModel reaches ClassModel in two steps, through ClassDataDto. Only these
                // two single-step maps are defined here.
                cfg.CreateMap<ClassDataDto, ClassModel>();

                cfg.CreateMap<AssessmentDataModel, AssessmentModel>()
                .ForMember(dest => dest.IsExam, opt =>
                {
                    // Only the exact string "1" gives true. Null, empty, "0", "true" or any other
                    // text gives false.
                    opt.MapFrom(src => !string.IsNullOrEmpty(src.IsExam) && src.IsExam == "1");
                });

                cfg.CreateMap<CourseDataModel, CourseModel>();

                cfg.CreateMap<PrintDataModel, PrintModel>();

                cfg.CreateMap<NeedToSeriesModel, NeedToSeriesDto>();
                cfg.CreateMap<NeedToSeriesDto, NeedToModel>();

                cfg.CreateMap<CourseContactDataModel, CourseContactModel>();
                cfg.CreateMap<CourseContactLocationDataModel, CourseContactLocationModel>();

                cfg.CreateMap<PCFinderDataModel, PCFinderModel>();
                cfg.CreateMap<PCFinderCampusDataModel, PCFinderCampusModel>();
                cfg.CreateMap<PCFinderPoolDataModel, PCFinderPoolModel>();
                cfg.CreateMap<PCFinderPoolInfoDataModel, PCFinderPoolInfoModel>();
                cfg.CreateMap<PCFinderPoolPrinterDataModel, PCFinderPoolPrinterModel>();
                cfg.CreateMap<PCFinderPoolHardwareDataModel, PCFinderPoolHardwareModel>();
                cfg.CreateMap<PCFinderPoolSoftwareDataModel, PCFinderPoolSoftwareModel>();

                cfg.CreateMap<RecordingDataModel, RecordingModel>();

                cfg.CreateMap<DirectoryListingDataModel, DirectoryListingModel>();
                cfg.CreateMap<DirectoryLocationDataModel, DirectoryLocationModel>();
                cfg.CreateMap<DirectoryPositionDataModel, DirectoryPositionModel>();

                cfg.CreateMap<AppPageDataModel, AppPageModel>();

                cfg.CreateMap<NeedToStudentItemModel, WeekStudent>();
                cfg.CreateMap<NeedToWeeksDataModel, WeeksModel>();
                cfg.CreateMap<NTKItemModel, WeekNeedToModel>()
                    .ForMember(dest => dest.Student, m => m.MapFrom(source => source.Student ?? new NeedToStudentItemModel()));
                cfg.CreateMap<NTDItemModel, WeekNeedToModel>()
                    .ForMember(dest => dest.Student, m => m.MapFrom(source => source.Student ?? new NeedToStudentItemModel()));

                cfg.CreateMap<ItHelpDeskDataModel, ItHelpDeskModel>();

                cfg.CreateMap<CampusSecurityDataModel, CampusSecurityModel>();

                cfg.CreateMap<RoomBookingLocationDataModel, RoomBookingLocationModel>();
                cfg.CreateMap<RoomBookingRoomDataModel, RoomBookingRoomModel>();
                cfg.CreateMap<RoomBookingTimeSlotDataModel, RoomBookingTimeSlotModel>();
                cfg.CreateMap<RoomBookingDurationDataModel, RoomBookingAllowedDurationModel>();
                cfg.CreateMap<RoomBookingReservationDataModel, RoomBookingReservationModel>();
                cfg.CreateMap<RoomBookingSettingsDataModel, RoomBookingSettingsModel>();

                cfg.CreateMap<AboutDataModel, AboutModel>();

                cfg.CreateMap<LinksDataModel, LinkModel>();

                cfg.CreateMap<LibraryPatronDataModel, LibraryPatronModel>();
                cfg.CreateMap<LoanDataItemModel, LibraryLoanModel>();
                cfg.CreateMap<RequestDataItemModel, LibraryRequestModel>();
                cfg.CreateMap<FeesDataItemModel, LibraryFeeModel>()
                .ForMember(dest => dest.Amount, opt =>
                {
                    opt.MapFrom<double>((src, dest) =>
                    {
                        // The server writes amounts with a decimal point, whatever the device locale.
                        var converted = Double.TryParse(src.Amount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double catalogAmount);
                        // Null or unparseable text gives 0. For example, "12.50" gives 12.5, and
                        // "-3" gives -3 because Float allows a leading sign.
                        return converted ? catalogAmount : 0;
                    });
                })
                .ForMember(dest => dest.DateApplied, opt =>
                {
                    opt.MapFrom<DateTime>((src, dest) =>
                    {
                        // Unlike the amount, the date is parsed with the device's current culture.
                        // If parsing fails, the result is new DateTime(), which equals
                        // DateTime.MinValue.
                        var converted = DateTime.TryParse(src.DateApplied, out DateTime appliedDate);
                        return converted ? appliedDate : new DateTime();
                    });
                });
            });
        }

        /// <summary>
        /// A naming convention that never splits a member name.
        /// </summary>
        private class WholeNameConvention : INamingConvention
        {
            /// <summary>
            /// The pattern "(?!)" is an empty negative lookahead that can never succeed. It
            /// therefore matches nowhere, and no member name is ever broken into parts.
            /// </summary>
            public Regex SplittingExpression { get; } = new Regex("(?!)");

            public string SeparatorCharacter => "";

            /// <summary>
            /// Leaves any matched text as it is.
            /// </summary>
            public string ReplaceValue(Match match) => match.Value;
        }
    }
}
