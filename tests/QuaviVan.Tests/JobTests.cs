/*
 * Runs the model classes against a real SQLite file. Each test gets its own database in the temp
 * folder, built by Database.create, then calls the static model methods for sign-in, blocking,
 * models, pieces, reports and users. Those methods share Global's database path and signed-in user
 * fields, so parallel runs are turned off. Every test checks that openHandles() is zero, and the
 * last test points Global.DATABASE at a file whose script could not run.
 */
using QuaviVan.Common;
using QuaviVan.Models;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaviVan.Tests
{
    // Each test starts from a fresh database made by the program's own start step (Database.create and the shipped script),
    // then calls the model methods in the order that the job's screen calls them.
    public class JobTests
    {
        /// <summary>
        /// Account that the schema script creates; login is handed md5() of its password, not the
        /// plain text.
        /// </summary>
        const string ADMIN = "admin";
        const string ADMIN_PASSWORD = "QuaviVan2026";

        /// <summary>
        /// xUnit makes a new instance for every test, so each test starts from an untouched,
        /// uniquely named database file.
        /// </summary>
        public JobTests()
        {
            Global.DATABASE = Path.Combine(Path.GetTempPath(), "quavivan-" + Guid.NewGuid().ToString("N") + ".db");
            // Cleared so that, if create fails, the assertion message below is that failure's
            // text.
            MessageBox.LastMessage = null;
            Assert.True(Database.create(), MessageBox.LastMessage);
        }

        // As AdminUser.MD5Hash: lower-case hex of the MD5 of the UTF-8 bytes.
        static string md5(string input)
        {
            // The 16 hash bytes become 32 lower-case hex characters.
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        // Handles that this process holds open on the database file (Linux: /proc/self/fd). A model method that does not
        // release its connection, command and reader leaves one behind. User.getExpiration and User.unblocked feed the
        // sign-in's expiry check and are left as they are, so the tests count before they call them.
        static int openHandles()
        {
            int count = 0;
            // Each entry is a symbolic link whose target is the file that descriptor holds open.
            foreach (string fd in Directory.GetFiles("/proc/self/fd"))
            {
                // A descriptor can close between the listing and this read; the IOException that
                // follows skips the entry.
                try
                {
                    // Only file names are compared; an entry that is not a link has a null
                    // LinkTarget, whose file name is null and never matches.
                    if (Path.GetFileName(new FileInfo(fd).LinkTarget) == Path.GetFileName(Global.DATABASE)) count++;
                }
                catch (IOException) { }
            }
            return count;
        }

        // A model with GAE "ABC", a piece of type TYPE_SLICES_SLICE (serial SN-1) and a piece of another type (SN-2), both related to it.
        static int[] createModelWithSlices()
        {
            // Models and pieces take day-first dates, unlike reports, which take month-first ones.
            string date = DateTime.Now.ToString(Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
            // Both user ids are Global.ID_USER_LOGIN, so a test that skips login passes whatever
            // that field then holds.
            Assert.True(Model.save(0, Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, "Modelo A", "SAP-A", "ABC", "modelo.png", date, date));
            // save returns only a bool, so the new row's id is read back through its GAE.
            int idModel = Model.getByGae("ABC")[0].idModel;
            Assert.True(Slice.save(0, Global.TYPE_SLICES_SLICE, "Tarjeta", "Revisar conector", "SN-1", "tarjeta.png", date));
            // A type one above TYPE_SLICES_SLICE, so getSliceByGae leaves this piece out although
            // it is related to the model.
            Assert.True(Slice.save(0, Global.TYPE_SLICES_SLICE + 1, "Tornillo", "Apretar", "SN-2", "tornillo.png", date));
            int idSlice1 = Slice.getBySerialNumber("SN-1")[0].idSlices;
            int idSlice2 = Slice.getBySerialNumber("SN-2")[0].idSlices;
            Assert.True(RelationSlicesModel.save(0, idModel, idSlice1));
            Assert.True(RelationSlicesModel.save(0, idModel, idSlice2));
            return new int[] { idModel, idSlice1, idSlice2 };
        }

        [Fact]
        public void SignIn_SeededAccount_WrongPasswordCountsTries_BlockedUserIsRefused()
        {
            Assert.Equal(Global.STATUS_USER_OK, User.getStatus(ADMIN));
            Assert.True(User.login(ADMIN, md5(ADMIN_PASSWORD)));
            // A successful login fills TYPE_USER_LOGIN and ID_USER_LOGIN; the seeded account is of
            // the TI type.
            Assert.Equal(Global.TYPE_USER_TI, Global.TYPE_USER_LOGIN);
            Assert.Equal(User.getByName(ADMIN)[0].idUser, Global.ID_USER_LOGIN);

            // A failed login sets ID_USER_LOGIN back to 0, so no earlier sign-in lingers.
            Assert.False(User.login(ADMIN, md5("Otra2026clave")));
            Assert.Equal(0, Global.ID_USER_LOGIN);
            // The stored count rises one step per call; with a limit of 3 it would read 1, 2, then
            // 3.
            for (int i = 1; i <= Global.TRIED_MAX; i++)
            {
                Assert.True(User.updateITried(ADMIN));
                Assert.Equal(i, User.getTriedByUser(ADMIN));
            }
            // No row matches an unknown name, so the call returns false.
            Assert.False(User.updateITried("nadie"));

            // Blocking sets STATUS_USER_STANDBAY, and login then refuses even the right password.
            Assert.True(User.blocked(ADMIN));
            Assert.Equal(Global.STATUS_USER_STANDBAY, User.getStatus(ADMIN));
            Assert.False(User.login(ADMIN, md5(ADMIN_PASSWORD)));

            Assert.True(User.cleanITried(ADMIN));
            Assert.Equal(0, User.getTriedByUser(ADMIN));
            Assert.Equal(0, openHandles());
            // The expiration is stored day-first; ParseExact throws on any other form.
            Assert.True(DateTime.ParseExact(User.getExpiration(ADMIN), Global.FORMAT_DD_MM_YYYY_HH_mm_ss, null) > DateTime.Now);
        }

        [Fact]
        public void BlockedUsers_ListedUntilUnblocked_ThenSignInAgainWithNewExpiration()
        {
            Assert.Empty(User.getlocked());
            Assert.True(User.blocked(ADMIN));
            Assert.Equal(ADMIN, Assert.Single(User.getlocked()).vUser);
            Assert.Equal(0, openHandles());

            // Unblocking also writes a new expiration, TYPE_EXPIRATION_3 months from now.
            Assert.True(User.unblocked(ADMIN));
            Assert.Empty(User.getlocked());
            DateTime dtExpiration = DateTime.ParseExact(User.getExpiration(ADMIN), Global.FORMAT_DD_MM_YYYY_HH_mm_ss, null);
            // The stored value was written just before this line and keeps whole seconds only, so
            // it cannot pass the upper bound; the one-minute margin below allows for a slow run.
            Assert.InRange(dtExpiration, DateTime.Now.AddMonths(Global.TYPE_EXPIRATION_3).AddMinutes(-1), DateTime.Now.AddMonths(Global.TYPE_EXPIRATION_3));
            Assert.True(User.login(ADMIN, md5(ADMIN_PASSWORD)));
        }

        [Fact]
        public void Capture_FindsModelByGaeAndPiece_SavesOneReportWithItsPieces()
        {
            // Signing in sets ID_USER_LOGIN, which the model and report rows record as their
            // users.
            Assert.True(User.login(ADMIN, md5(ADMIN_PASSWORD)));
            int[] ids = createModelWithSlices();

            // getSliceByGae needs the model's GAE, the piece's serial and the TYPE_SLICES_SLICE
            // type together; each empty result below breaks one of the three.
            Assert.Equal(ids[1], Assert.Single(Slice.getSliceByGae("ABC", "SN-1")).idSlices);
            Assert.Empty(Slice.getSliceByGae("XYZ", "SN-1"));
            Assert.Empty(Slice.getSliceByGae("ABC", "SN-9"));
            Assert.Empty(Slice.getSliceByGae("ABC", "SN-2"));
            // getReleaseByGae returns every piece related to the model, of either type.
            Assert.Equal(2, Slice.getReleaseByGae("ABC").Count);

            string date = DateTime.Now.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);
            // For a serial with no report yet, the looked-up id makes save insert; save returns
            // the row's id, which the lookup by serial then finds.
            int idReport = Report.save(Report.getIdBySerialNumber("ABC0001"), ids[0], Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, "ABC0001", date, date, Global.STATUS_STANDBY);
            Assert.True(idReport > 0);
            Assert.Equal(idReport, Report.getIdBySerialNumber("ABC0001"));

            // Released later: the same report is updated and its pieces are written again.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(idReport, Report.save(Report.getIdBySerialNumber("ABC0001"), ids[0], Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, "ABC0001", date, date, Global.STATUS_SUCCESS));
                // Clearing the pieces before rewriting them keeps two rows; without it the two
                // passes would leave four.
                Assert.True(ReportImage.deleteByIdReport(idReport));
                Assert.True(ReportImage.save(0, idReport, ids[1], "ABC0001_1.jpg", "", Global.STATUS_SUCCESS));
                Assert.True(ReportImage.save(0, idReport, ids[2], "", "", Global.STATUS_SUCCESS));
            }
            Assert.Equal(Global.STATUS_SUCCESS, Assert.Single(Report.getAll()).Estatus);
            Assert.Equal(2, ReportImage.getByReport(idReport).Count);
            Assert.Equal(0, openHandles());
        }

        [Fact]
        public void Reports_ListStatusUserAndImage_SearchByDateAsCaptured_ShowPieces()
        {
            Assert.True(User.login(ADMIN, md5(ADMIN_PASSWORD)));
            int[] ids = createModelWithSlices();
            // A fixed capture time, so the day searched below is known.
            DateTime captured = new DateTime(2026, 3, 14, 9, 30, 0);
            string date = captured.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);
            int idReport = Report.save(0, ids[0], Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, "ABC0001", date, date, Global.STATUS_ERROR);
            Assert.True(ReportImage.save(0, idReport, ids[1], "ABC0001_1.jpg", "Conector flojo", Global.STATUS_ERROR));

            // getAll gives Creado as the creator's name but Actualizado as an id, which
            // User.getById turns into the name; Modelo and Imagen come from the model.
            Report report = Assert.Single(Report.getAll());
            Assert.Equal(Global.STATUS_ERROR, report.Estatus);
            Assert.Equal(ADMIN, report.Creado);
            Assert.Equal(ADMIN, User.getById(report.Actualizado));
            Assert.Equal("Modelo A", report.Modelo);
            Assert.Equal("modelo.png", report.Imagen);

            // The reports screen formats the picked day with FORMAT_MM_DD_YYYY.
            Assert.Equal(idReport, Assert.Single(Report.getByDate(captured.ToString(Global.FORMAT_MM_DD_YYYY))).id);
            Assert.Empty(Report.getByDate(captured.AddDays(1).ToString(Global.FORMAT_MM_DD_YYYY)));

            // Each piece row joins the piece's name and picture to the captured image, comment and
            // status.
            ReportImage piece = Assert.Single(ReportImage.getByReport(idReport));
            Assert.Equal("Tarjeta", piece.vSlices);
            Assert.Equal("Conector flojo", piece.vComent);
            Assert.Equal("ABC0001_1.jpg", piece.vImage);
            Assert.Equal("tarjeta.png", piece.vImageSlices);
            Assert.Equal(Global.STATUS_ERROR, piece.iStatus);
            Assert.Equal(0, openHandles());
        }

        [Fact]
        public void Models_InsertUpdateFindDelete()
        {
            Assert.True(Model.save(0, 1, 1, "Modelo A", "SAP-A", "ABC", "a.png", "01/01/2026 08:00:00", "01/01/2026 08:00:00"));
            int idModel = Assert.Single(Model.getAll()).idModel;

            // The same id updates the row in place; Assert.Single confirms no second row.
            Assert.True(Model.save(idModel, 1, 2, "Modelo B", "SAP-B", "ABD", "b.png", "01/01/2026 08:00:00", "02/01/2026 08:00:00"));
            Model model = Assert.Single(Model.getAll());
            // Compared as one array, so a failure shows every field at once; the last-update user
            // is now 2.
            Assert.Equal(new object[] { idModel, 2, "Modelo B", "SAP-B", "ABD", "b.png", "02/01/2026 08:00:00" },
                new object[] { model.idModel, model.idUserLastUpdate, model.vModel, model.vModelSAP, model.vGae, model.vImage, model.dtLastUpdate });
            Assert.Single(Model.getByGae("ABD"));
            // The old GAE no longer matches once the update replaced it.
            Assert.Empty(Model.getByGae("ABC"));
            Assert.Single(Model.getByModel("Modelo B"));
            // Creation user 1 resolves to the seeded account's name.
            Assert.Equal(ADMIN, User.getUserById(model.idUserCreation));

            Assert.True(Model.delete(idModel));
            Assert.Empty(Model.getAll());
            Assert.Equal(0, openHandles());
        }

        [Fact]
        public void Pieces_SaveWithType_RelateToModels_ReplaceRelations()
        {
            int[] ids = createModelWithSlices();

            Slice slice = Slice.getAll()[0];
            Assert.Equal("Pieza", TypeSlices.getTypeSlicesById(slice.idTypeSlices));
            Assert.Equal(Global.TYPE_SLICES_SLICE, Assert.Single(TypeSlices.getTypeSlices("Pieza")).id);
            // Only one piece type exists, so the second piece's type id has no row of its own.
            Assert.Equal("Pieza", Assert.Single(TypeSlices.getAll()).Nombre);

            // Arguments go piece first, then model.
            Assert.True(RelationSlicesModel.existRelation(ids[1], ids[0]));
            Assert.False(RelationSlicesModel.existRelation(ids[1], ids[0] + 1));
            Assert.Equal("ABC", Assert.Single(Model.getModelByIdSlice(ids[1])).vGae);

            // Saving a piece again replaces its relations, as AdminSlices.btnSave_Click does.
            Assert.True(Slice.save(ids[1], slice.idTypeSlices, "Tarjeta madre", slice.vComent, "SN-1", slice.vImage, slice.dtCreation));
            Assert.Equal("Tarjeta madre", Slice.getSlicesById(ids[1]));
            Assert.True(RelationSlicesModel.exist(ids[1]));
            // Deleting by piece id removes only that piece's relations; the second piece keeps its
            // own.
            Assert.True(RelationSlicesModel.delete(ids[1]));
            Assert.False(RelationSlicesModel.exist(ids[1]));
            Assert.Empty(Model.getModelByIdSlice(ids[1]));
            Assert.True(RelationSlicesModel.exist(ids[2]));

            Assert.True(Slice.delete(ids[1]));
            Assert.Single(Slice.getAll());
            Assert.Equal(0, openHandles());
        }

        [Fact]
        public void Users_SaveAndEdit_ListLeavesOutTiAndBlocked_Delete()
        {
            // getClientAdmin returns exactly these two types, in this order.
            Assert.Equal(new[] { "Cliente", "Administrador" }, TypeUser.getClientAdmin().ConvertAll(t => t.vTypeUser));
            Assert.Equal(2, Assert.Single(TypeUser.getByTypeUser("Administrador")).idTypeUser);

            string dtCreation = DateTime.Now.ToString(Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
            string dtExpiration = DateTime.Now.AddMonths(Global.TYPE_EXPIRATION_3).ToString(Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
            Assert.True(User.save(0, Global.TYPE_USER_CLIENT, "operador", md5("Operador2026"), Global.TRIED_DEFAULT, dtCreation, dtExpiration, Global.STATUS_USER_OK));
            // getUnlocked lists only this user; the seeded account, of the TI type, is left out.
            User user = Assert.Single(User.getUnlocked());
            Assert.Equal("operador", user.vUser);

            // The same id updates: the type becomes 2 and the hash changes, so login below needs
            // the new password.
            Assert.True(User.save(user.idUser, 2, "operador", md5("Operador2027"), Global.TRIED_DEFAULT, dtCreation, dtExpiration, Global.STATUS_USER_OK));
            Assert.Equal(2, Assert.Single(User.getByName("operador")).idTypeUser);
            Assert.Equal("Administrador", TypeUser.getvTypeUserById(2));
            Assert.True(User.login("operador", md5("Operador2027")));

            Assert.True(User.blocked("operador"));
            Assert.Empty(User.getUnlocked());
            Assert.True(User.delete(user.idUser));
            Assert.Empty(User.getByName("operador"));
            Assert.Equal(0, openHandles());
        }

        [Fact]
        public void ModelMethods_OnDatabaseWithoutTables_ShowErrorAndReturnEmpty()
        {
            Global.DATABASE = Path.Combine(Path.GetTempPath(), "quavivan-" + Guid.NewGuid().ToString("N") + ".db");

            // A first start without the schema script shows the error and leaves no empty file, so the next start runs the script.
            string currentDirectory = Directory.GetCurrentDirectory();
            // In a new, empty current folder, reading Global.DATABASE_SCRIPT fails, as the message
            // check below confirms.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            try
            {
                Assert.False(Database.create());
            }
            finally
            {
                // Restored in finally so that later tests still find the script.
                Directory.SetCurrentDirectory(currentDirectory);
            }
            Assert.Contains(Global.DATABASE_SCRIPT, MessageBox.LastMessage);
            Assert.False(File.Exists(Global.DATABASE));

            // With no tables the query fails; getAll shows the message and returns an empty list
            // instead of throwing.
            Assert.Empty(Model.getAll());
            Assert.Contains("no such table", MessageBox.LastMessage);
            // Cleared before each call so that each Contains checks that call's own message.
            MessageBox.LastMessage = null;
            Assert.False(User.save(0, 1, "operador", "x", 0, "", "", Global.STATUS_USER_OK));
            Assert.Contains("no such table", MessageBox.LastMessage);
            MessageBox.LastMessage = null;
            Assert.False(User.login(ADMIN, md5(ADMIN_PASSWORD)));
            Assert.Contains("no such table", MessageBox.LastMessage);

            // A save that fails is reported as failed, not as saved.
            Assert.False(Model.save(0, 1, 1, "Modelo A", "SAP-A", "ABC", "a.png", "", ""));
            Assert.False(Slice.save(0, Global.TYPE_SLICES_SLICE, "Tarjeta", "", "SN-1", "", ""));
            Assert.False(RelationSlicesModel.save(0, 1, 1));
            Assert.False(ReportImage.save(0, 1, 1, "", "", Global.STATUS_SUCCESS));
            // Even the failed calls have released the file.
            Assert.Equal(0, openHandles());
        }
    }
}
