/*
 * Base for data migrator pages that also handle wizard buttons. It narrows the inherited Wizard to
 * ClientDataMigratorViewModel, which is null for any other wizard type, and exposes that wizard's
 * debug service.
 */
using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class ClientDataMigratorContentHandlerViewModel
        : WizardPageContentHandlerViewModel
    {
        public ClientDataMigratorViewModel Wizard { get { return base.Wizard as ClientDataMigratorViewModel; } }
        public IClientDebugService DebugService => Wizard.DebugService;

        public ClientDataMigratorContentHandlerViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard) { }
    }
}
