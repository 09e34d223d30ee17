/*
 * Declares an event handler whose handlers return a Task to await.
 */
namespace MivoVik.Core.Extensions
{
    using System;
    using System.Threading.Tasks;

    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e) where TEventArgs : EventArgs;
}
