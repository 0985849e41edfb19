/*
 * Checks CustomFieldDataAccess for company 7. It adds, reads, updates and deletes user field
 * definitions, and it saves and reads field values for each entity. The data access assigns the
 * definition keys, so AddDefinition adds a definition and then recovers its key by matching the
 * label among the company's definitions for that entity. Values are stored per entity, entity ID
 * and key for the user admin7, who belongs to company 7. An entity without value support is
 * refused.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.UserFields;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class CustomFieldTests : DatabaseTest
    {
        public CustomFieldTests()
        {
            // Only a company and one of its users are seeded; each test creates its own
            // definitions and values.
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (7, NEWID(), 'Acme')");
            StandIn.Sql("INSERT INTO Users (UserID, CompanyID, UserName) VALUES (70, 7, 'admin7')");
        }

        /// <summary>
        /// Returns null when no definition of that entity has the label; labels are unique within
        /// each test, so the first match is the definition just added.
        /// </summary>
        private static string AddDefinition(string label, UserFieldDefinitionEntity entity, params object[] values)
        {
            using (CustomFieldDataAccess fields = new CustomFieldDataAccess(null))
            {
                fields.AddUserFieldDefinition(7, new UserFieldDefinition { Label = label, DefaultValue = "none", MaximumLength = 20, MinimumLength = 1, IsRequired = true, ParentEntity = entity, ListOfValues = new List<object>(values) });
                foreach (KeyValuePair<string, UserFieldDefinition> definition in fields.GetUserFieldDefinitions(7, entity))
                {
                    if (definition.Value.Label == label)
                    {
                        return definition.Key;
                    }
                }
            }

            return null;
        }

        [Fact]
        public void DefinitionIsAddedAndReadBackThroughLinqToSql()
        {
            string key = AddDefinition("Region", UserFieldDefinitionEntity.Office, "North", "South");

            IDictionary<string, UserFieldDefinition> definitions = new CustomFieldDataAccess(null).GetUserFieldDefinitions(7, UserFieldDefinitionEntity.Office);

            // If AddDefinition had returned null, this index would throw and fail the test.
            UserFieldDefinition read = definitions[key];
            Assert.Equal("Region", read.Label);
            Assert.Equal("none", read.DefaultValue);
            Assert.Equal(20, read.MaximumLength);
            Assert.True(read.IsRequired);
            Assert.Equal(new object[] { "North", "South" }, read.ListOfValues);
            // No Patient definition exists yet, so the Patient dictionary is empty: definitions
            // are kept per entity.
            Assert.Empty(new CustomFieldDataAccess(null).GetUserFieldDefinitions(7, UserFieldDefinitionEntity.Patient));
        }

        [Fact]
        public void DefinitionIsUpdatedAndDeleted()
        {
            string key = AddDefinition("Region", UserFieldDefinitionEntity.Patient, "North");
            CustomFieldDataAccess fields = new CustomFieldDataAccess(null);

            // The replacement leaves IsRequired, DefaultValue and MinimumLength at their defaults;
            // the assertions show the update writes the whole definition, e.g. IsRequired goes
            // from true to false.
            fields.UpdateUserFieldDefinition(key, new UserFieldDefinition { Label = "Area", MaximumLength = 5, ListOfValues = new List<object> { "East" } });
            UserFieldDefinition updated = fields.GetUserFieldDefinitions(7, UserFieldDefinitionEntity.Patient)[key];
            fields.DeleteUserFieldDefinition(7, key);

            Assert.Equal("Area", updated.Label);
            Assert.False(updated.IsRequired);
            Assert.Equal(new object[] { "East" }, updated.ListOfValues);
            Assert.Empty(fields.GetUserFieldDefinitions(7, UserFieldDefinitionEntity.Patient));
        }

        [Fact]
        public void ValuesAreSavedAndReadBackByKey()
        {
            string region = AddDefinition("Region", UserFieldDefinitionEntity.Patient);
            string code = AddDefinition("Code", UserFieldDefinitionEntity.Patient);
            CustomFieldDataAccess fields = new CustomFieldDataAccess(null);

            // Before any value is saved, every defined key is present with a null value, so
            // indexing by key does not throw.
            IDictionary<string, object> before = fields.GetUserDefinedFieldValues(UserFieldDefinitionEntity.Patient, 500, "admin7");
            fields.SetUserDefinedFieldValues("admin7", UserFieldDefinitionEntity.Patient, 500, new Dictionary<string, object> { { region, "North" }, { code, "X1" } });
            // The second call carries only code, yet region keeps "North": saving replaces the
            // given keys and leaves the others.
            fields.SetUserDefinedFieldValues("admin7", UserFieldDefinitionEntity.Patient, 500, new Dictionary<string, object> { { code, "X2" } });
            IDictionary<string, object> after = fields.GetUserDefinedFieldValues(UserFieldDefinitionEntity.Patient, 500, "admin7");

            Assert.Null(before[region]);
            Assert.Null(before[code]);
            Assert.Equal("North", after[region]);
            Assert.Equal("X2", after[code]);
        }

        [Fact]
        public void ValuesOfAnUnsupportedEntityAreRefused()
        {
            // Physician is refused with DataAccessException even for a valid user.
            Assert.Throws<DataAccessException>(() => new CustomFieldDataAccess(null).GetUserDefinedFieldValues(UserFieldDefinitionEntity.Physician, 1, "admin7"));
        }
    }
}
