using System;

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// Reference people for the questionnaire, notification and MyDay tests: a DME company (1) with the user
    /// "nurse" and two patients, and a sleep lab (2) with the patients' sleep doctor, user "doc".
    /// </summary>
    public static class Seed
    {
        public const int NurseID = 10;
        public const int PatientID = 20;
        public const int OtherPatientID = 21;
        public const int DoctorID = 30;
        public static readonly Guid PatientGuid = new Guid("0b6f4a52-1f0e-4c3a-9d1e-5f3a2b1c0d20");

        public static void People()
        {
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyName) VALUES (1, 'Acme DME'), (2, 'Sleep Lab')");
            StandIn.Sql("INSERT INTO Person (PersonID, CompanyID, FirstName, LastName) VALUES (10, 1, 'Nina', 'Nurse'), (30, 2, 'Dan', 'Doctor')");
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, FirstName, MiddleName, LastName) VALUES (20, @p0, 1, 'Pat', 'Q', 'Brown'), (21, @p1, 1, 'Al', NULL, 'Adams')",
                PatientGuid, Guid.NewGuid());
            StandIn.Sql("INSERT INTO Users (UserName, PersonID, CompanyID) VALUES ('nurse', 10, 1), ('doc', 30, 2)");
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, ClinicianID, SleepDrID, PatientUUID, HomePhone, DateCreated) VALUES (20, 1, 10, 30, 'P-20', '555-0120', @p0), (21, 1, NULL, 30, 'P-21', '555-0121', @p0)",
                new DateTime(2025, 12, 1));
        }
    }
}
