/*
 * Registers the Android classes behind the core's service interfaces and abstract Modbus devices.
 * The services are lazy singletons, while each device mapping gives a new object per resolve. The
 * download manager is built here at once, and each file takes the name at the end of its URL's
 * path.
 */
using System;
using System.IO;
using MivoVik.Core;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Services;
using MivoVik.Forms.Droid.Hal;
using MivoVik.Forms.Droid.Services;
using MivoVik.Forms.UI;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.IoC;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Essentials;

namespace MivoVik.Forms.Droid
{
    /// <summary>
    /// Registers the platform's classes, which the core's abstract ones leave to the platform, before App.Initialize.
    /// </summary>
    public class Setup : MvxFormsAndroidSetup<App, FormsApp>
    {
        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeFirstChance(iocProvider);

            // downloads are kept in the app's folder, by the name in their URL
            iocProvider.RegisterSingleton<IDownloadManager>(new DownloadManager
            {
                PathNameForDownloadedFile = file => Path.Combine(FileSystem.AppDataDirectory, Path.GetFileName(new Uri(file.Url).LocalPath))
            });

            // Lazy registration builds DroidHardwareService on its first resolve, not during
            // setup, and shares that one instance afterwards.
            iocProvider.LazyConstructAndRegisterSingleton<IHardwareService, DroidHardwareService>();
            // RegisterType maps the abstract serial port device to the Droid class, so each
            // resolve constructs a fresh device, unlike the singletons around it.
            iocProvider.RegisterType<ModbusSerialPortDevice, DroidSerialPortDevice>();
            iocProvider.RegisterType<ModbusBluetoothDevice, DroidBluetoothDevice>();
            iocProvider.LazyConstructAndRegisterSingleton<IMediaService, DroidMediaService>();
            iocProvider.LazyConstructAndRegisterSingleton<IUserService, DroidUserService>();
            iocProvider.LazyConstructAndRegisterSingleton<ISoftwareUpdateService, DroidSoftwareUpdateService>();
        }
    }
}
