/*
 * Holds the application's shared settings as static members: database and table names, numeric
 * codes for user types, save modes, expirations, attempt limits and statuses, date formats, image
 * folders, and the Spanish user-facing texts and error messages. Other classes read these by name
 * instead of repeating literals. DATABASE and the session fields are plain static fields that any
 * code can change, so every reader sees the latest value written.
 */
namespace QuaviVan.Common
{
    public class Global
    {
        #region Database
        /// <summary>
        /// Unlike the script name, this is a static field rather than a constant, so it can be
        /// reassigned at run time and callers always read the current value.
        /// </summary>
        public static string DATABASE = "QuaviVan.db";
        public const string DATABASE_SCRIPT = "QuaviVan.sql";

        public const string TABLE_USER = "User";
        public const string TABLE_TYPE_USER = "TypeUser";
        public const string TABLE_MODEL = "Model";
        public const string TABLE_SLICES = "Slices";
        public const string TABLE_TYPE_SLICES = "TypeSlices";
        public const string TABLE_RELATION_SLICES_MODEL = "RelationSlicesModel";
        public const string TABLE_REPORT = "Report";
        public const string TABLE_REPORT_IMAGE = "ReportImage";
        #endregion

        #region Session
        /// <summary>
        /// Process-wide session state, starting at 0, which matches no user type code. MainWindow
        /// reads TYPE_USER_LOGIN in its constructor, so it has to be set before that window is
        /// created.
        /// </summary>
        public static int ID_USER_LOGIN = 0;
        public static int TYPE_USER_LOGIN = 0;
        #endregion

        #region Types
        public const int TYPE_USER_CLIENT = 1;
        public const int TYPE_USER_TI = 3;
        public const int TYPE_SLICES_SLICE = 1;

        public const int TYPE_SAVE_CREATE = 1;
        public const int TYPE_SAVE_EDIT = 2;

        /// <summary>
        /// Each expiration code equals its number of months and pairs with the matching
        /// TEXT_TYPE_EXPIRATION label, for example 6 with "6 meses".
        /// </summary>
        public const int TYPE_EXPIRATION_3 = 3;
        public const int TYPE_EXPIRATION_6 = 6;
        public const int TYPE_EXPIRATION_12 = 12;

        /// <summary>
        /// Login adds one failed attempt per wrong password and blocks the user once the stored
        /// count reaches TRIED_MAX; starting from 0, the third failure reaches 3 and blocks.
        /// </summary>
        public const int TRIED_DEFAULT = 0;
        public const int TRIED_MAX = 3;
        #endregion

        #region Status
        public const int STATUS_SUCCESS = 1;
        public const int STATUS_ERROR = 2;
        public const int STATUS_STANDBY = 3;

        /// <summary>
        /// User status codes are numbered separately from the general STATUS codes above and reuse
        /// the values 1 and 2, so the two sets must not be compared with each other.
        /// </summary>
        public const int STATUS_USER_OK = 1;
        public const int STATUS_USER_STANDBAY = 2;
        #endregion

        #region Formats
        /// <summary>
        /// Login parses stored expirations with the first format through ParseExact, so stored text
        /// must match it exactly: day before month and a 24-hour clock. With a null provider, '/'
        /// and ':' stand for the current culture's separators.
        /// </summary>
        public const string FORMAT_DD_MM_YYYY_HH_mm_ss = "dd/MM/yyyy HH:mm:ss";
        public const string FORMAT_MM_DD_YYYY_HH_mm_ss = "MM/dd/yyyy HH:mm:ss";
        public const string FORMAT_DD_MM_YYYY = "dd/MM/yyyy";
        public const string FORMAT_MM_DD_YYYY = "MM/dd/yyyy";
        #endregion

        #region Images
        public const string IMAGE_DEFAULT = "default.png";
        /// <summary>
        /// Each folder ends with a backslash so that a file name can be appended directly, giving a
        /// Windows-style relative path.
        /// </summary>
        public const string PATH_IMAGE_MODEL = "ImageModel\\";
        public const string PATH_IMAGE_SLICE = "ImageSlice\\";
        public const string PATH_IMAGE_REPORT = "ImageReport\\";
        public const string PATH_IMAGE_TEMP = "ImageTemp\\";
        #endregion

        #region Texts
        public const string TEXT_TYPE_EXPIRATION_3 = "3 meses";
        public const string TEXT_TYPE_EXPIRATION_6 = "6 meses";
        public const string TEXT_TYPE_EXPIRATION_12 = "12 meses";

        public const string TEXT_NAME = "Nombre: ";
        public const string TEXT_RELEASES = "Liberados: ";
        public const string TEXT_NOT_RELEASES = "No liberados: ";
        public const string TEXT_STANDBY = "En pausa: ";

        public const string TEXT_ALERT_RELEASES = "Liberar el número de serie";
        public const string TEXT_ALERT_NOT_RELEASES = "No liberar el número de serie";
        public const string TEXT_ALERT_STANDBY = "Poner en pausa el número de serie";
        public const string TEXT_ALERT_DELETE_MODEL = "Eliminar el modelo";
        public const string TEXT_ALERT_DELETE_SLICES = "Eliminar la pieza";
        public const string TEXT_ALERT_DELETE_USER = "Eliminar el usuario";
        public const string TEXT_ALERT_USER_UNLOCKED = "Desbloquear el usuario";
        #endregion

        #region Errors
        public const string ERROR_EMAIL = "Ingrese el usuario.";
        public const string ERROR_PASSWORD = "Ingrese la contraseña.";
        public const string ERROR_PASSWORD_LENGTH = "La contraseña debe tener al menos 10 caracteres.";
        public const string ERROR_PASSWORD_VALID = "La contraseña debe tener mayúsculas, minúsculas y números.";
        public const string ERROR_PASSWORD_CONFIRMATION = "Confirme la contraseña.";
        public const string ERROR_MATCH_PASSWORD = "Las contraseñas no coinciden.";
        public const string ERROR_LOGIN = "Usuario o contraseña incorrectos.";
        public const string ERROR_USER_BLOCKED = "El usuario está bloqueado.";
        public const string ERROR_USER_EXPIRED = "El usuario expiró y fue bloqueado.";
        public const string ERROR_MODEL = "Ingrese el modelo.";
        public const string ERROR_MODEL_SAP = "Ingrese el modelo SAP.";
        public const string ERROR_GAE = "Ingrese el GAE.";
        public const string ERROR_NAME = "Ingrese el nombre.";
        public const string ERROR_SERIAL_NUMBER = "Ingrese el número de serie.";
        public const string ERROR_IMAGE = "Seleccione una imagen.";
        public const string ERROR_SAVE = "No se pudo guardar.";
        public const string ERROR_SCAN_MATCH_NUMBER_SERIE = "El número de serie no coincide con ninguna pieza del modelo.";
        #endregion
    }
}
