/*
 * Base for data migrator page content. It narrows the inherited Wizard to
 * ClientDataMigratorViewModel and exposes that wizard's debug service; Wizard is null when the
 * wizard is another type.
 */
using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientDataMigratorContentViewModel
        : WizardPageContentViewModel
    {
        public ClientDataMigratorViewModel Wizard { get { return base.Wizard as ClientDataMigratorViewModel; } }
        public IClientDebugService DebugService => Wizard.DebugService;

        public ClientDataMigratorContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard){ }
    }
}
