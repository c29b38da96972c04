/*
 * Maps each repository, storage, API client factory and service interface to its implementing
 * class in FreshMvvm's shared FreshIOC container. Register keeps no state of its own; its only
 * effect is on that container, which later resolves these interfaces on request. It must run
 * before the first resolve of any interface listed here, because the container has no mapping for
 * them until then.
 */
using FreshMvvm;
using FenraLix.Core.Factory;
using FenraLix.Model.Repository;
using FenraLix.Model.Repository.Interface;
using FenraLix.SharedServices;

namespace FenraLix.Configuration
{
    public static class IoCConfiguration
    {
        public static void Register()
        {
            // Each line binds one interface to one concrete class, so resolving the interface
            // later yields that class, with its constructor dependencies supplied from the same
            // container.
            FreshIOC.Container.Register<IUserRepository, UserRepository>();
            FreshIOC.Container.Register<IEmulateRepository, EmulateRepository>();
            FreshIOC.Container.Register<ICourseRepository, CourseRepository>();
            FreshIOC.Container.Register<IAppVersionRepository, AppVersionRepository>();
            FreshIOC.Container.Register<IClassDataRepository, ClassDataRepository>();
            FreshIOC.Container.Register<IAssessmentDataRepository, AssessmentDataRepository>();
            FreshIOC.Container.Register<IPrintDataRepository, PrintDataRepository>();
            FreshIOC.Container.Register<INeedToSeriesRepository, NeedToSeriesRepository>();
            FreshIOC.Container.Register<IPCFinderRepository, PCFinderRepository>();
            FreshIOC.Container.Register<IAnnouncementRepository, AnnouncementRepository>();
            FreshIOC.Container.Register<IRecordingRepository, RecordingRepository>();
            FreshIOC.Container.Register<IDirectoryRepository, DirectoryRepository>();
            FreshIOC.Container.Register<IAppPageRepository, AppPageRepository>();
            FreshIOC.Container.Register<INeedToWeeksRepository, NeedToWeeksRepository>();
            FreshIOC.Container.Register<IItHelpDeskRepository, ItHelpDeskRepository>();
            FreshIOC.Container.Register<ICampusSecurityRepository, CampusSecurityRepository>();
            FreshIOC.Container.Register<IRoomBookingRepository, RoomBookingRepository>();
            FreshIOC.Container.Register<IAboutRepository, AboutRepository>();
            FreshIOC.Container.Register<ILinksRepository, LinksRepository>();
            FreshIOC.Container.Register<ILibraryPatronRepository, LibraryPatronRepository>();
            FreshIOC.Container.Register<ILocationRepository, LocationRepository>();
            FreshIOC.Container.Register<ICalendarDataRepository, CalendarDataRepository>();
            FreshIOC.Container.Register<IBarcodeRepository, BarcodeRepository>();
            FreshIOC.Container.Register<IServiceStatusRepository, ServiceStatusRepository>();
            FreshIOC.Container.Register<IBiometricsRepository, BiometricsRepository>();

            FreshIOC.Container.Register<IClientFactory, ApiClientFactory>();
            // Persistence resolves to FenraLix.Persistence through the enclosing FenraLix
            // namespace, because that namespace has no using directive in this file.
            FreshIOC.Container.Register<Persistence.ICacheStorageManager, Persistence.CacheStorageManager>();
            FreshIOC.Container.Register<Persistence.ICacheHelper, Persistence.CacheHelper>();
            FreshIOC.Container.Register<ILocalDbStorage, Persistence.LocalDbStorage>();

            FreshIOC.Container.Register<ITokenExpiryHandlingService, TokenExpiryHandlingService>();

            // The order of these Register calls does not matter to the container. What matters is
            // that all of them finish before anything is resolved.
            FreshIOC.Container.Register<IAirshipServices, AirshipServices>();
            FreshIOC.Container.Register<IClassReminderService, ClassReminderService>();

            // Biometric service
            FreshIOC.Container.Register<IBiometricService, BiometricService>();
        }
    }
}
