/*
 * Backs a login window in which the user picks one of the servers passed to the constructor.
 * Picking a server builds an API client and loads that server's models for selection. The client
 * and Models are only set once SelectedServer is assigned, and GetApi returns null until then.
 */
using System.Windows.Input;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Models
{
    public class LoginViewModel : ChangingModel
    {
        public LoginViewModel(ServerDTO[] servers)
        {
            Servers = servers;
            // The model subscribes to its own notifications, so the query runs synchronously
            // inside the SelectedServer setter. Assigning the same server again raises nothing and
            // skips the query.
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(SelectedServer))
                {
                    api = new Api(SelectedServer.api, SelectedServer.token);
                    // Only the Models array of the query result is kept, and assigning it notifies
                    // bindings of the new list.
                    Models = api.Query(new QueryDto()
                    {
                        QueryType = "models",
                    }).Models;
                }
            };
        }

        private ModelDto[] models;

        public ModelDto[] Models
        {
            get => models;
            set
            {
                if (Equals(value, models))
                    return;
                models = value;
                OnPropertyChanged(nameof(Models));
            }
        }

        private ModelDto selectedModel;

        public ModelDto SelectedModel
        {
            get => selectedModel;
            set
            {
                if (Equals(value, selectedModel))
                    return;
                selectedModel = value;
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        private string userId;

        public string UserID
        {
            get => userId;
            set
            {
                // Unlike the other setters, UserID raises a notice even when the value is
                // unchanged.
                userId = value;
                OnPropertyChanged(nameof(UserID));
            }
        }

        private ServerDTO selectedServer;

        public ServerDTO SelectedServer
        {
            get => selectedServer;
            set
            {
                if (Equals(value, selectedServer))
                    return;
                selectedServer = value;
                OnPropertyChanged(nameof(SelectedServer));
            }
        }

        public ServerDTO[] Servers { get; set; }

        public ICqrsInterface GetApi() => api;

        public ICommand Close { get; set; }
        private ICqrsInterface api;
    }

    /// <summary>
    /// A server entry with lowercase property names. Here api and token feed the Api client, while
    /// app and name are not read in this file.
    /// </summary>
    public class ServerDTO
    {
        public string api { get; set; }
        public string app { get; set; }
        public string token { get; set; }
        public string name { get; set; }
    }
}
