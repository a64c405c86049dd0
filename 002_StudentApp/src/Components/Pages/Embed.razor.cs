/*
 * Renders a downloadable attachment: when a byte array is supplied it draws a separator, an
 * optional download icon button and a status paragraph. Clicking the button writes the bytes under
 * the app data folder using the Name parameter as file name, then asks the platform launcher to
 * open that file. If writing or opening throws, it tries to copy that file into a schoolapp folder
 * under the user's documents and reports the saved path. A second failure reports the exception
 * message instead. The message and its Bootstrap colour class live in fields that the status
 * paragraph reads, so each outcome appears once the click handler finishes and the component
 * re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace StudentApp.Components.Pages
{
    public class Embed:ComponentBase
    {
        [Parameter]
        public byte[]? Data { get; set; }
        /// <summary>
        /// Status text shown under the button; it stays empty until a download attempt sets it.
        /// </summary>
        private string msg = string.Empty;
        /// <summary>
        /// Bootstrap text colour class for the status paragraph, switched to info, danger or
        /// warning by Download.
        /// </summary>
        private string css = "text-secondary";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no data nothing is rendered, not even the separator, so the button only exists
            // while Data is set.
            if (Data == null)
            {
                return;
            }
            builder.AddMarkupContent(0, "<hr class=\"m-0\">");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", "text-align: center;");
            if (ShowDownloadButton)
            {
                builder.OpenElement(3, "button");
                builder.AddAttribute(4, "type", "button");
                builder.AddAttribute(5, "style", "font-size: 24pt;");
                builder.AddAttribute(6, "class", "m-0 btn btn-link text-decoration-none");
                // Creating the callback with this as receiver makes Blazor re-render this
                // component after the async Download completes, which is how the new msg and css
                // become visible.
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Download));
                builder.AddMarkupContent(8, "<span class=\"fi-download\"></span>");
                builder.CloseElement();
            }
            builder.OpenElement(9, "p");
            builder.AddAttribute(10, "class", css);
            builder.AddContent(11, msg);
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task Download()
        {
            // Clears any earlier message, so a successful open leaves the status paragraph empty.
            msg = string.Empty;
            if(Data != null)
            {
                try
                {
                    string pathFile = Path.Combine(FileSystem.AppDataDirectory, Name);
                    await File.WriteAllBytesAsync(pathFile, Data);
                    await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(pathFile) });
                }
                catch
                {
                    // The fallback copies from the same app data path, so it only succeeds when
                    // the write above completed and the launcher step threw.
                    try
                    {
                        string pathFile = Path.Combine(FileSystem.AppDataDirectory, Name);;
                        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                        folderPath = Path.Combine(folderPath, "schoolapp");
                        if(!Directory.Exists(folderPath))
                        {
                            Directory.CreateDirectory(folderPath);
                        }
                        var path = Path.Combine(folderPath, Name);
                        // Overwrite is true, so downloading the same Name again replaces the
                        // earlier copy in the documents folder.
                        File.Copy(pathFile, path, true);
                        msg = $"The file has been saved as {path}. Automatic opening has failed. You can use your preferred app to open it.";
                        css = "text-info";
                        return;
                    }catch (Exception ex)
                    {
                        msg = $"An error has occurred trying to save the file: {ex.Message}";
                        css = "text-danger";
                        return;
                    }
                }
            }
            else
            {
                // Only reached if Data was cleared between rendering and the click, since nothing
                // renders while Data is null.
                msg = "No data available to download.";
                css = "text-warning";
            }
        }
        [Parameter]
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// When false, the component shows just the separator and status paragraph, and Download
        /// cannot be triggered.
        /// </summary>
        [Parameter]
        public bool ShowDownloadButton { get; set; } = true;
    }
}
