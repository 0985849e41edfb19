/*
 * Tests SettingsDataAccess against seeded GridSettings and GridColumnSettings rows: grid
 * configuration, saved grid views, company default views and user-defined field names. Each test's
 * constructor sets the current principal to user 10 of company 1. It then seeds the PatientSearch
 * grid and calls LoadGridSettings before any grid lookup. The View helper derives a saved view
 * from the default one, with the City column removed.
 */
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Encore.DAL.SQLServer.Settings;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.DataContainers.UserFields;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class SettingsTests : DatabaseTest
    {
        public SettingsTests()
        {
            // UserId 10 here is the owner a System-type view receives in
            // SavedViewOwnerFollowsTheViewType.
            Thread.CurrentPrincipal = new GenericPrincipal(new EncoreIdentity("nurse") { UserId = 10, CompanyId = 1 }, null);
            StandIn.Sql("INSERT INTO GridColumnSettings (ColumnSettings) VALUES ('<Column Name=\"LastName\" Header=\"Last name\"/>'), ('<Column Name=\"City\" Header=\"City\"/>')");
            StandIn.Sql("INSERT INTO GridSettings VALUES (1, 'PatientSearch', '<Grid ID=\"1\" Name=\"PatientSearch\" DefaultView=\"All patients\"><Column Name=\"LastName\"/><Column Name=\"City\"/></Grid>')");
            // Runs after the inserts, so the PatientSearch grid and both column rows exist when
            // the settings are loaded.
            new SettingsDataAccess().LoadGridSettings();
        }

        private static GridView View(string name, GridViewType type, int owner)
        {
            // The default view comes from the Grid XML, which lists LastName and City, so removing
            // City leaves only LastName.
            GridView view = new SettingsDataAccess().GetDefaultGridView("PatientSearch");
            view.GridViewName = name;
            view.GridViewType = type;
            view.GridViewOwner = owner;
            view.Columns.Remove("City");
            return view;
        }

        [Fact]
        public void GridConfigurationIsLoadedAndHandedOut()
        {
            SettingsDataAccess settings = new SettingsDataAccess();

            GridSettings grid = settings.GetGridSettings("PatientSearch");
            GridView defaultView = settings.GetDefaultGridView("PatientSearch");

            Assert.Equal(1, grid.GridSettingsID);
            Assert.Equal(new[] { "Last name", "City" }, grid.ColumnSettings.Select(c => c.Header));
            Assert.Equal(new[] { "LastName", "City" }, defaultView.Columns);
            Assert.Equal("All patients", defaultView.GridViewName);
            // Expects exactly these three grids, in this order.
            Assert.Equal(new[] { NLMSupportedGrids.PatientSearch, NLMSupportedGrids.MyDay, NLMSupportedGrids.CrossPatient }, settings.GetSupportedGrids());
        }

        [Fact]
        public void GridViewIsSavedListedReadAndDeleted()
        {
            SettingsDataAccess settings = new SettingsDataAccess();
            GridView view = View("Mine", GridViewType.User, 10);

            // ModifyGridView returns the new ID and also writes it into view.GridViewID. Because
            // of that, the second call updates the same row instead of inserting another.
            int id = settings.ModifyGridView(view);
            view.GridViewName = "Mine, renamed";
            settings.ModifyGridView(view);
            GridView read = settings.GetGridView(id);

            Assert.True(id > 0);
            Assert.Equal(id, view.GridViewID);
            Assert.Equal(new[] { "LastName" }, read.Columns);
            Assert.Equal(new object[] { "Mine, renamed", 10, 1 }, new object[] { read.GridViewName, read.GridViewOwner, read.Settings.GridSettingsID });
            // Keys are view IDs. The list holds the default view plus the one saved view, which
            // shows that the rename did not add a row.
            Assert.Equal(new[] { "All patients", "Mine, renamed" }, settings.GetGridViewList("PatientSearch").OrderBy(v => v.Key).Select(v => v.Value));
            // Filtering by GridViewType.User leaves only the saved view.
            Assert.Equal(new[] { id }, settings.GetGridViewList("PatientSearch", GridViewType.User).Keys);
            Assert.True(settings.DeleteGridView(id));
            // After deletion, GetGridView returns null rather than throwing.
            Assert.Null(settings.GetGridView(id));
        }

        [Fact]
        public void SavedViewOwnerFollowsTheViewType()
        {
            SettingsDataAccess settings = new SettingsDataAccess();

            // Owner rules, traced: a User view with owner 7 keeps 7, and a User view with owner -1
            // is stored with owner 0. A System view ignores the given 7 and takes UserId 10 from
            // the principal.
            int own = settings.ModifyGridView(View("Own", GridViewType.User, 7));
            int shared = settings.ModifyGridView(View("Shared", GridViewType.User, -1));
            int system = settings.ModifyGridView(View("System", GridViewType.System, 7));

            Assert.Equal(7, settings.GetGridView(own).GridViewOwner);
            Assert.Equal(0, settings.GetGridView(shared).GridViewOwner);
            Assert.Equal(10, settings.GetGridView(system).GridViewOwner);
        }

        [Fact]
        public void CompanyDefaultGridViewIsSetAndRead()
        {
            SettingsDataAccess settings = new SettingsDataAccess();
            int id = settings.ModifyGridView(View("Company view", GridViewType.System, 10));

            // Before any default is set, the lookup returns 0. After the default is set for
            // PatientSearch, MyDay still returns 0.
            Assert.Equal(0, settings.GetCompanyGridViewDefault(NLMSupportedGrids.PatientSearch));
            settings.SetCompanyGridViewDefault(NLMSupportedGrids.PatientSearch, id);

            Assert.Equal(id, settings.GetCompanyGridViewDefault(NLMSupportedGrids.PatientSearch));
            Assert.Equal(0, settings.GetCompanyGridViewDefault(NLMSupportedGrids.MyDay));
        }

        [Fact]
        public void UserDefinedFieldsAreNamedByEntityAndColumn()
        {
            // Three definitions are seeded: company 1 with namespace 1 and ValueColumn 3, company
            // 1 with namespace 6 and ValueColumn 5, and one for company 2.
            StandIn.Sql("INSERT INTO FieldDefinition (CompanyID, FieldNamespaceID, Label, ValueColumn, [Key]) VALUES (1, 1, 'Referral', 3, @p0), (1, 6, 'Group no.', 5, @p1), (2, 1, 'Other', 1, @p2)",
                System.Guid.NewGuid(), System.Guid.NewGuid(), System.Guid.NewGuid());

            UserDefinedFieldsInfo[] fields = new SettingsDataAccess().GetUserDefindedFieldsForGridSettings().ToArray();

            // Only company 1's two fields come back, named from namespace and column: namespace 1
            // with column 3 gives PatientUDF3, and namespace 6 with column 5 gives Ins5.
            Assert.Equal(new[] { "PatientUDF3", "Ins5" }, fields.Select(f => f.Field));
            Assert.Equal(new[] { "Referral", "Group no." }, fields.Select(f => f.Label));
            Assert.NotEqual(System.Guid.Empty, fields[0].UniqueID);
        }
    }
}
