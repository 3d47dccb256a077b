/*
 * Builds the document list page for one entity record: it creates the view model from the app and
 * page-interaction services plus the entity name and data id, binds it, and links a toolbar "add"
 * item to the view model's add command before the XAML is loaded.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityDocuments : BaseContentPage
    {
        Views.Tools.Documents.EntityDocumentsViewModel vm;

        public EntityDocuments(string entityname, int entitydataid)
        {
            // The German title is set only on Windows or when no entity name is given; otherwise
            // no title is assigned here.
            if (elleDor.Classes.Tools.CommonFunctions.IsWindows() == true || string.IsNullOrEmpty(entityname) == true)
                Title = "Dokumente";

            // Icon definition
            IconImageSource = "overview.png";

            BindingContext = this.vm = new Views.Tools.Documents.EntityDocumentsViewModel(Get<IApp>(), Get<IPageInteractionContext>(), entityname, entitydataid);

            ToolbarItem appendDocument = new ToolbarItem("Hinzufügen", "newitem.png", () => { });
            appendDocument.Command = vm.AddDocumentCommand;
            ToolbarItems.Add(appendDocument);

            InitializeComponent();
        }
    }
}
