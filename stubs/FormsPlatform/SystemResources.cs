// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): system styles and Application.Properties storage. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>The system styles Xamarin.Forms looks up (Device.Styles keys), as Label styles with Android's named sizes.</summary>
    internal sealed class ConsoleSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title);
            dictionary[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle);
            dictionary[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body);
            dictionary[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption);
            dictionary[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small);
            return dictionary;
        }

        static Style LabelStyle(NamedSize size)
        {
            // Only a font size is set here, while Android's provider also takes text colour and
            // font family from the theme's text appearance.
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }

    /// <summary>Application.Properties, kept in the device folder (PropertyStore.forms) with the DataContractSerializer.</summary>
    internal sealed class ConsolePropertyStore : IDeserializer
    {
        static readonly object s_gate = new object();

        static string FilePath => Path.Combine(Xamarin.Essentials.DeviceFolder.Path, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (s_gate)
            {
                if (File.Exists(FilePath))
                {
                    try
                    {
                        using (FileStream stream = File.OpenRead(FilePath))
                        {
                            var read = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                            return Task.FromResult<IDictionary<string, object>>(read);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("[properties] could not read " + FilePath + ": " + ex.Message);
                    }
                }
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (s_gate)
            {
                var copy = new Dictionary<string, object>(properties);
                string temp = FilePath + ".tmp";
                using (FileStream stream = File.Create(temp))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, copy);
                }
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
                File.Move(temp, FilePath);
                return Task.FromResult(true);
            }
        }
    }
}
