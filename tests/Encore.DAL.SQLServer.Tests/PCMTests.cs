/*
 * Tests the IPCMDataAccess object that DIContext returns under the name "PCMDataAccess". It
 * stores, reads and removes company and office logos, and each write publishes a change event. The
 * constructor seeds company 1 and its office 5 with fixed GUIDs so events can be compared against
 * them, and it subscribes a handler that records every published event. xUnit calls Dispose after
 * each test, which unsubscribes that handler. The last test adds a throwing subscriber to show a
 * publish failure surfacing as DataAccessException after the logo is saved.
 */
using System;
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DI;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PCMTests : DatabaseTest, IDisposable
    {
        private static readonly Guid CompanyGuid = new Guid("6a0c3f6e-0d1b-4b8e-9a51-3c2d7e8f9a01");
        private static readonly Guid OfficeGuid = new Guid("7b1d4a7f-1e2c-4c9f-8b62-4d3e8f9a0b02");
        private readonly List<object> _published = new List<object>();
        private readonly Action<object> _handler;

        public PCMTests()
        {
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (1, @p0, 'Acme DME')", CompanyGuid);
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID) VALUES (1, 1)");
            // Office 5 belongs to company 1, so its events must carry both GUIDs.
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (5, 1, 1, 3, @p0, 'Home Care', @p1)",
                OfficeGuid, DateTime.Now);
            // The handler is kept in a field so Dispose unsubscribes the same delegate instance.
            _handler = e => _published.Add(e);
            FrameworkEventPublisher.Subscribe(_handler);
        }

        public void Dispose()
        {
            FrameworkEventPublisher.Unsubscribe(_handler);
        }

        private static IPCMDataAccess Pcm()
        {
            return (IPCMDataAccess)DIContext.GetObject("PCMDataAccess");
        }

        [Fact]
        public void CompanyLogoIsSetReadRemovedAndAnnounced()
        {
            IPCMDataAccess pcm = Pcm();

            pcm.UpdateCompanyPCMLogo(1, new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, pcm.GetCompanyPCMLogo(1));
            pcm.RemoveCompanyPCMLogo(1);

            // A removed logo reads as DBNull.Value, not null.
            Assert.Equal(DBNull.Value, pcm.GetCompanyPCMLogo(1));
            // The set and the remove each publish one event, and the read publishes none, giving
            // 2.
            Assert.Equal(2, _published.Count);
            Assert.All(_published, e => Assert.Equal(CompanyGuid, Assert.IsType<CompanyHomeCareProviderInfoChangedEvent>(e).CompanyGuid));
        }

        [Fact]
        public void OfficeLogoIsSetReadRemovedAndAnnouncedWithItsCompany()
        {
            IPCMDataAccess pcm = Pcm();

            pcm.SetOfficePCMLogo(5, new byte[] { 9, 8 });
            Assert.Equal(new byte[] { 9, 8 }, pcm.GetOfficePCMLogo(5));
            pcm.RemoveOfficePCMLogo(5);

            Assert.Equal(DBNull.Value, pcm.GetOfficePCMLogo(5));
            // An office with no row gives null, which sets it apart from an office whose logo was
            // removed.
            Assert.Null(pcm.GetOfficePCMLogo(6));
            Assert.Equal(2, _published.Count);
            Assert.All(_published, e =>
            {
                OfficeHomeCareProviderInfoChangedEvent changed = Assert.IsType<OfficeHomeCareProviderInfoChangedEvent>(e);
                Assert.Equal(new[] { CompanyGuid, OfficeGuid }, new[] { changed.CompanyGuid, changed.OfficeGuid });
            });
        }

        [Fact]
        public void FailedAnnouncementIsReportedAfterTheLogoIsStored()
        {
            Action<object> failing = e => { throw new InvalidOperationException("subscriber down"); };
            FrameworkEventPublisher.Subscribe(failing);
            try
            {
                IPCMDataAccess pcm = Pcm();

                // The subscriber's exception comes back wrapped as the InnerException of a
                // DataAccessException.
                DataAccessException error = Assert.Throws<DataAccessException>(() => pcm.UpdateCompanyPCMLogo(1, new byte[] { 4 }));

                Assert.IsType<InvalidOperationException>(error.InnerException);
                // The logo is still stored, so a failed announcement does not undo the write.
                Assert.Equal(new byte[] { 4 }, pcm.GetCompanyPCMLogo(1));
            }
            finally
            {
                FrameworkEventPublisher.Unsubscribe(failing);
            }
        }
    }
}
