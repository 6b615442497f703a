/*
 * Returns the start screen URL for the current user, or null when the start screen is turned off.
 * The force parameter skips both off switches. Otherwise the application setting is checked first,
 * and the stored Config is read only when that setting allows the screen.
 */
using Ragtime.Config;
using Ragtime.Data;
using Ragtime.Security;

namespace Ragtime.StartScreen
{
    [Ragtime.DataService.Service("Ragtime.StartScreen")]
    public static class Service
    {
        [DataService.Method]
        static void GetViewData(DataService.Call call)
        {
            var force = call.GetParam<bool>("force");

            string url = null;

            var disable = false;
            var config = (Config)null;
            
            if (!force)
            {
                disable = ApplicationConfig.Get().DisableStartScreen;
                if (!disable)
                {
                    config = Config.Get();
                    disable = config.Disable;
                }
            }

            if (!disable)
            {
                var mergeTool = new Ragtime.Dashboard.MergeTool();
                // Candidates are added with the personal config first, then each role's
                // StartScreen, then the application-wide config stored under Guid.Empty.
                // MergeTool.Run combines them into the URL.
                mergeTool.Add(((Config)Ragtime.Config.Storage.Read(Config.Metadata.Id, User.Current.Ref, true)).Data); // Личный
                foreach (var role in User.Current.GetRoles(false))
                    mergeTool.Add(role.StartScreen); // Роли
                mergeTool.Add(((Config)Ragtime.Config.Storage.Read(Config.Metadata.Id, System.Guid.Empty, true)).Data); // Приложение
                url = mergeTool.Run();
            }

            call.SetResult(url);
        }
    }
}
