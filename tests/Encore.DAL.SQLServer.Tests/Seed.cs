/*
 * Inserts a fixed set of companies, contact rows, people, users and patients with explicit IDs,
 * which the constants name so tests can refer to rows without querying for them. The inserts run
 * in dependency order, so each row's referenced company, contact or person already exists.
 */
using System;

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// Reference people for the questionnaire, notification and MyDay tests: a DME company (1) with the user
    /// "nurse" and two patients, and a sleep lab (2) with the patients' sleep doctor, user "doc".
    /// </summary>
    public static class Seed
    {
        /// <summary>
        /// These constants repeat the literal IDs in People; changing one means changing the
        /// matching insert.
        /// </summary>
        public const int NurseID = 10;
        public const int PatientID = 20;
        public const int OtherPatientID = 21;
        public const int DoctorID = 30;
        /// <summary>
        /// Fixed so tests can find patient 20 by GUID; every other GUID is new on each call.
        /// </summary>
        public static readonly Guid PatientGuid = new Guid("0b6f4a52-1f0e-4c3a-9d1e-5f3a2b1c0d20");

        /// <summary>
        /// Expects an empty database; a second call would insert the same explicit IDs again.
        /// </summary>
        public static void People()
        {
            StandIn.Sql("INSERT INTO Company (CompanyID, CompanyGUID, CompanyName) VALUES (1, @p0, 'Acme DME'), (2, @p1, 'Sleep Lab')", Guid.NewGuid(), Guid.NewGuid());
            // Contact 1 belongs to patient 20 and contact 2 to patient 21, as the Person insert
            // links them.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, HomePhone) VALUES (1, 1, '555-0120'), (2, 1, '555-0121')");
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, FirstName, LastName) VALUES (10, @p0, 1, 'Nina', 'Nurse'), (30, @p1, 2, 'Dan', 'Doctor')",
                Guid.NewGuid(), Guid.NewGuid());
            StandIn.Sql("INSERT INTO Person (PersonID, PersonGUID, CompanyID, ContactInformationID, FirstName, MiddleName, LastName) VALUES (20, @p0, 1, 1, 'Pat', 'Q', 'Brown'), (21, @p1, 1, 2, 'Al', NULL, 'Adams')",
                PatientGuid, Guid.NewGuid());
            StandIn.Sql("INSERT INTO Users (UserID, UserName, CompanyID) VALUES (10, 'nurse', 1), (30, 'doc', 2)");
            // Patient 21 has no clinician, while patient 20 is assigned to the nurse; both share
            // doctor 30.
            StandIn.Sql("INSERT INTO Patient (PatientID, CompanyID, ClinicianID, SleepDrID, PatientUUID, DateCreated) VALUES (20, 1, 10, 30, 'P-20', @p0), (21, 1, NULL, 30, 'P-21', @p0)",
                new DateTime(2025, 12, 1));
        }
    }
}
