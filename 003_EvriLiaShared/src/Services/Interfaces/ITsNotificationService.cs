/*
 * Requests notification permission and returns a bool result asynchronously.
 */
using System.Threading.Tasks;

namespace EvriLia.Shared.Services.Interfaces;

public interface ITsNotificationService
{
    Task<bool> RequestNotificationPermission();
}
