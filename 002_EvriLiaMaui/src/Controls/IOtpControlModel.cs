/*
 * Declares a contract whose implementers expose one nullable, settable Text string.
 */
namespace EvriLia.Maui.Controls;

public interface IOtpControlModel {
    public string? Text { get; set; }
}
