/*
 * Async store for Activation records: fetch one by a string key, or save one.
 */
using System;
using System.Security;
using System.Windows;
using System.Threading.Tasks;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    public interface IDataProtector
    {
        Task<Activation> GetActivationAsync(String key);
        Task SetActivationAsync(Activation act);
    }
}
