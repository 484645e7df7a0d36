/*
 * Contract with one void method for going to the app store.
 */
namespace EvriLia.Maui.Services;

public interface IOpenAppStore {
    void GotoAppStore();
}
