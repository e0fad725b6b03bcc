/*
 * Keeps the signed-in seller session and the device's connection setup in static fields that other
 * code reads. InitServerURL picks the service address, and InitAppInfo copies stored settings and
 * the stored Usuario row into the fields. Autenticar checks the password against the stored hash
 * when the service is unreachable, and otherwise logs in through App.Srv. Either way it ends with
 * SetCredentials and InitAppInfo. CambiarInfoConexion wipes local data in one transaction before
 * switching company and server, and EnviarNotifsDocsSinEnviar reports old unsent documents,
 * skipping a day already marked as reported.
 */
using DorraNex.Database;
using DorraNex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MobileDataModel;
using MobileDataModel.DTO;

namespace DorraNex.BL
{
    public class AutenticacionBL
    {
        /// <summary>
        /// Company code, loaded from settings by InitAppInfo or set by CambiarInfoConexion; it is
        /// sent to LoginUser and forms the third part of Credentials.
        /// </summary>
        public static string CodEmpresa;
        /// <summary>
        /// Built as "login||password||company", with the login trimmed and the password kept as
        /// given.
        /// </summary>
        public static string Credentials;
        public static string UsuarioVendedor;
        /// <summary>
        /// Text form of the stored integer prefix; a stored value of 0 means the device has not yet
        /// received a prefix from the service.
        /// </summary>
        public static string PrefijoIds;
        public static string DevPIN;
        /// <summary>
        /// Only SetCredentials sets this, always to true; nothing in this class sets it back to
        /// false.
        /// </summary>
        public static bool EstaAutenticado;

        /// <summary>
        /// Mirrors the single row kept in the Usuario table; SetCredentials replaces that table's
        /// contents with this object, and InitAppInfo reloads it.
        /// </summary>
        public static Usuario Usuario;

        public const string URL_PROD_SERVER = "http://www.distribuidora.example/appmovilprod";
        public const string URL_TEST_SERVER = "http://www.distribuidora.example/appmoviltest";

        /// <summary>
        /// A non-blank stored UrlServer wins over the production address; blank or whitespace
        /// counts as unset, and any exception while reading settings also falls back to production.
        /// </summary>
        public static void InitServerURL()
        {
            var prodServerUrl = "";

            prodServerUrl = URL_PROD_SERVER;

            try
            {
                var set = SettingsBL.GetSettings();
                if (set != null && !string.IsNullOrWhiteSpace(set.UrlServer))
                {
                    SelridorService.SERVICE_URL = set.UrlServer;
                }
                else
                {
                    SelridorService.SERVICE_URL = prodServerUrl;
                }
            }
            catch
            {
                SelridorService.SERVICE_URL = prodServerUrl;
            }

        }

        public static bool EsProduccion
        {
            // Exact string comparison, so a stored URL that differs only by case or a trailing
            // slash reports false.
            get { return SelridorService.SERVICE_URL == URL_PROD_SERVER; }
        }

        /// <summary>
        /// If no settings row exists, one is created with company "DP" and the current SERVICE_URL,
        /// so InitServerURL should run first; the row is then read back and copied into the static
        /// fields.
        /// </summary>
        public static void InitAppInfo()
        {
            var set = SettingsBL.GetSettings();

            if (set == null)
            {
                CodEmpresa = "DP";
                SettingsBL.Inicializar(CodEmpresa, SelridorService.SERVICE_URL);
                set = SettingsBL.GetSettings();
            }
            CodEmpresa = set.Empresa;
            UsuarioVendedor = set.Usuario;
            PrefijoIds = set.PrefijoIds.ToString();
            DevPIN = set.CustomDeviceId;

            // Null when the table is empty, for example after CambiarInfoConexion.
            Usuario = App.Db.Table<Usuario>().FirstOrDefault();
        }

        /// <summary>
        /// Needs a non-null user and an existing settings row. Each call stores a freshly salted
        /// hash, so the stored string changes on every sign-in even with the same password. The
        /// Usuario table then holds exactly this one row.
        /// </summary>
        public static void SetCredentials(Usuario usr, string pwd)
        {
            UsuarioVendedor = usr.Login;
            Credentials = string.Format("{0}||{1}||{2}", UsuarioVendedor.Trim(), pwd, CodEmpresa);
            Usuario = usr;
            EstaAutenticado = true;

            var set = SettingsBL.GetSettings();
            set.Usuario = usr.Login;
            set.Password = HashClave(pwd);
            SettingsBL.GuardarSettings(set);
            App.Db.DeleteAll<Usuario>();
            App.Db.Insert(Usuario);
        }

        #region Public Methods

        /// <summary>
        /// Follows one of three paths: an offline check against the stored hash, a refusal to
        /// switch users while local documents exist, or an online login that on the device's first
        /// login also fetches the ID prefix and maximum IDs.
        /// </summary>
        public static async Task<GenericListCallResult<Usuario>> Autenticar(string usr, string pwd)
        {
            Settings set = null;

            await Task.Run(() =>
            {
                set = SettingsBL.GetSettings();
            });

            bool usuDsconocido = false;

            // The offline path is taken only when the service is unreachable, a login and hash are
            // stored, and the login matches exactly (untrimmed). If any condition fails, the code
            // goes on to the online login even without a connection.
            if ((await App.Srv.IsServiceAvailable()) == false
                && set != null
                && !string.IsNullOrEmpty(set.Usuario) && !string.IsNullOrEmpty(set.Password)
                && set.Usuario == usr)
            {
                // A wrong password returns before any static field or stored value changes.
                if (!ClaveCoincide(set.Password, pwd))
                {
                    return new GenericListCallResult<Usuario>
                    {
                        Ok = false,
                        IsUnexpectedError = false,
                        Message = "Contraseña incorrecta."
                    };
                }

                Usuario usuario = null;

                await Task.Run(() =>
                {
                    // Reuses the stored user row; SetCredentials rehashes the password, and
                    // InitAppInfo below refreshes the static fields from settings.
                    usuario = App.Db.Table<Usuario>().FirstOrDefault();
                    SetCredentials(usuario, pwd);
                });

                InitAppInfo();

                return new GenericListCallResult<Usuario> { Ok = true, Lista = new List<Usuario> { usuario } };
            }

            // A different login than the stored one is refused while SfaPedido or
            // SccReciboColector rows exist; only those two tables are checked.
            if (set != null
                && !string.IsNullOrEmpty(set.Usuario) && !string.IsNullOrEmpty(set.Password)
                && set.Usuario != usr)
            {
                if (App.Db.Table<SfaPedido>().FirstOrDefault() != null)
                {
                    return new GenericListCallResult<Usuario>
                    {
                        Ok = false,
                        IsUnexpectedError = false,
                        Message = String.Format("No es posible cambiar de usuario ya que el actual ({0}) tiene pedidos grabados.", set.Usuario)
                    };
                }
                if (App.Db.Table<SccReciboColector>().FirstOrDefault() != null)
                {
                    return new GenericListCallResult<Usuario>
                    {
                        Ok = false,
                        IsUnexpectedError = false,
                        Message = String.Format("No es posible cambiar de usuario ya que el actual ({0}) tiene recibos grabados.", set.Usuario)
                    };
                }

                // Marks a user switch so that a successful login clears the stored last sync date.
                usuDsconocido = true;
            }

            // Sends the static CodEmpresa, so InitAppInfo should already have run.
            var resLogin = await App.Srv.LoginUser(AutenticacionBL.CodEmpresa, usr, pwd);

            if (resLogin.Ok)
            {
                if (usuDsconocido)
                {
                    set.UltFechaSync = null;
                    SettingsBL.GuardarSettings(set);
                }

                // A stored prefix of 0 marks the device's first successful login. Credentials is
                // set here, ahead of SetCredentials, so it is filled before the two service calls
                // that follow.
                if (set.PrefijoIds == 0)
                {
                    Credentials = string.Format("{0}||{1}||{2}", usr.Trim(), pwd, CodEmpresa);

                    var resPrefix = await App.Srv.GetDevicePrefix(set.CustomDeviceId);

                    // A failed prefix or max-ID call turns the login result into a failure
                    // carrying that call's message. Settings are not saved, so the stored prefix
                    // stays 0 and the next sign-in repeats these steps.
                    if (!resPrefix.Ok)
                    {
                        resLogin.Ok = false;
                        resLogin.Message = resPrefix.Message;
                        return resLogin;
                    }
                    set.PrefijoIds = Convert.ToInt32(resPrefix.Data);
                    AutenticacionBL.PrefijoIds = set.PrefijoIds.ToString();

                    var resMaxIds = await App.Srv.GetMaxIds();

                    if (!resMaxIds.Ok)
                    {
                        resLogin.Ok = false;
                        resLogin.Message = resMaxIds.Message;
                        return resLogin;
                    }

                    // Only the first element of the returned list is read; it seeds the stored
                    // maximum IDs for each document type before they are saved.
                    set.MaxIdDevNV = resMaxIds.Lista[0].MaxIdDevolucion;
                    set.MaxIdDevVen = resMaxIds.Lista[0].MaxIdDevolucionVen;
                    set.MaxIdNC = resMaxIds.Lista[0].MaxIdNC;
                    set.MaxIdPedido = resMaxIds.Lista[0].MaxIdPedido;
                    set.MaxIdRecibo = resMaxIds.Lista[0].MaxIdRecibo;
                    set.MaxIdDeposito = resMaxIds.Lista[0].MaxIdDeposito;

                    SettingsBL.GuardarSettings(set);
                }

                // Uses the user row returned by the server, not the one stored locally.
                SetCredentials(resLogin.Lista[0], pwd);
                InitAppInfo();
            }

            return resLogin;
        }

        #endregion

        #region Docs no enviados

        /// <summary>
        /// Starts the work on a background task and returns at once without waiting for it. Nothing
        /// is done when no settings row exists or the stored notification date is already today.
        /// </summary>
        public static void EnviarNotifsDocsSinEnviar()
        {
            Task.Run(async () =>
            {
                //Notificar los documentos que no han sido enviados luego de los dias configurados
                var set = SettingsBL.GetSettings();
                if (set != null &&
                    (!set.UltFechaNotidDocsSinEnviar.HasValue ||
                    set.UltFechaNotidDocsSinEnviar.Value.Date != DateTime.Now.Date))
                {
                    int dias = 0;

                    if (Globals.Params.ContainsKey("DiasDocsSinEnviar"))
                    {
                        // Without the "DiasDocsSinEnviar" parameter, dias stays 0 and the cutoff
                        // is today.
                        dias = Convert.ToInt32(Globals.Params["DiasDocsSinEnviar"].Valor);
                    }

                    // The cutoff day is today minus dias, written as an eight-digit yyyyMMdd
                    // integer N. fecha2 appends 235959 to N, giving a fourteen-digit
                    // yyyyMMddHHmmss value for the last second of that day. Orders compare their
                    // Fecha with N, while receipts and returns compare theirs with fecha2.
                    int fecha = Convert.ToInt32(((DateTime.Now.Date).AddDays(-dias)).ToString("yyyyMMdd"));
                    long fecha2 = Convert.ToInt64(string.Format("{0}235959", fecha));


                    var lstPedidos = App.Db.Table<SfaPedido>()
                    .Where(x => x.Fecha <= fecha && x.CodEstado == "REGISTRADO")
                    .ToList();

                    var lstRecibos = App.Db.Table<SccReciboColector>()
                    .Where(x => x.Fecha <= fecha2 &&
                               (x.CodEstado == "REGISTRADO" || x.CodEstado == "PAGADO_OFFLINE"))
                    .ToList();

                    var lstDevoluciones = App.Db.Table<SivDevolucion>()
                    .Where(x => x.Fecha <= fecha2 && x.CodEstado == "REGISTRADA")
                    .ToList();

                    // The service is contacted only when at least one document qualifies.
                    if (lstPedidos.Count + lstRecibos.Count + lstDevoluciones.Count > 0)
                    {
                        try
                        {
                            var res = await App.Srv.EnviarNotifDocNoEnviados(lstPedidos, lstRecibos, lstDevoluciones);

                            // The date is saved only on success; a failed result or a swallowed
                            // exception leaves it unchanged, so a later call the same day tries
                            // again.
                            if (res.Ok)
                            {
                                //Actualizar fecha
                                set.UltFechaNotidDocsSinEnviar = DateTime.Now.Date;
                                SettingsBL.GuardarSettings(set);
                            }
                        }
                        catch
                        { }
                    }
                }
            });
        }


        #endregion


        #region Util

        /// <summary>
        /// Clears cached and locally recorded data for the current company and resets the settings
        /// for the new one.
        /// </summary>
        public static async Task CambiarInfoConexion(string codEmpresa, string urlWS)
        {
            Settings set = null;

            // The deletions and the settings save share one transaction. On any exception it is
            // rolled back and rethrown as a BusinessException carrying only the message, and the
            // static fields stay untouched.
            App.Db.BeginTransaction();

            try
            {
                //Limpiar BD
                App.Db.DeleteAll<Param>();
                App.Db.DeleteAll<TasaCambio>();
                App.Db.DeleteAll<TipoPrecio>();
                App.Db.DeleteAll<TipoClienteDTO>();
                App.Db.DeleteAll<CategoriaClienteDTO>();
                App.Db.DeleteAll<ProveedorDTO>();
                App.Db.DeleteAll<Usuario>();
                App.Db.DeleteAll<CCNotaCreditoDTO>();
                App.Db.DeleteAll<CCNotaDebitoDTO>();
                App.Db.DeleteAll<ClienteDescuentoProveedorDTO>();
                App.Db.DeleteAll<ClienteDTO>();
                App.Db.DeleteAll<NotaClienteDTO>();
                App.Db.DeleteAll<ExistenciaDTO>();
                App.Db.DeleteAll<FacturaDTO>();
                App.Db.DeleteAll<FacturaMontoProveedorDTO>();
                App.Db.DeleteAll<FacturaPromocionCobroDTO>();
                App.Db.DeleteAll<LoteDTO>();
                App.Db.DeleteAll<ProductoBonificacionDTO>();
                App.Db.DeleteAll<ProductoDTO>();
                App.Db.DeleteAll<ProductoPrecioDTO>();
                App.Db.DeleteAll<PromocionDTO>();
                App.Db.DeleteAll<PromocionProdBaseDTO>();
                App.Db.DeleteAll<PromocionProdPremioDTO>();
                App.Db.DeleteAll<PromoDominioCatClienteDTO>();
                App.Db.DeleteAll<PromoDominioClienteDTO>();
                App.Db.DeleteAll<PromoDominioTipoClienteDTO>();
                App.Db.DeleteAll<PromoDominioUbicacionDTO>();
                App.Db.DeleteAll<SfaProductoImagen>();
                App.Db.DeleteAll<SfaPedido>();
                App.Db.DeleteAll<SfaPedidoDetalle>();
                App.Db.DeleteAll<SfaPedidoPromocion>();
                App.Db.DeleteAll<SfaPedidoPromocionDetalle>();
                App.Db.DeleteAll<PreferenciasDTO>();
                App.Db.DeleteAll<FormaFarmaceutica>();
                App.Db.DeleteAll<AccionFarmacologica>();
                App.Db.DeleteAll<TipoProducto>();
                App.Db.DeleteAll<CategoriaProducto>();
                App.Db.DeleteAll<EspecialidadMedica>();
                App.Db.DeleteAll<NotaProductoDTO>();
                App.Db.DeleteAll<ProductoEspecialidadDTO>();
                App.Db.DeleteAll<FormaPago>();
                App.Db.DeleteAll<Moneda>();
                App.Db.DeleteAll<EntidadBancaria>();
                App.Db.DeleteAll<SccReciboColector>();
                App.Db.DeleteAll<SccReciboDetFactura>();
                App.Db.DeleteAll<SccReciboDetFormaPago>();
                App.Db.DeleteAll<SccReciboDetNC>();
                App.Db.DeleteAll<SccReciboDetND>();
                App.Db.DeleteAll<MotivoDevolucion>();
                App.Db.DeleteAll<SivDevolucion>();
                App.Db.DeleteAll<SivDevolucionProducto>();
                App.Db.DeleteAll<SivDevolucionProductoLote>();
                
                await Task.Run(() => set = SettingsBL.GetSettings());
                // Clearing the stored login and password means the offline path in Autenticar
                // cannot match until the next online login.
                set.UltFechaSync = null;
                set.UltFechaNotidDocsSinEnviar = null;
                set.Usuario = null;
                set.Empresa = codEmpresa;
                set.UrlServer = urlWS;
                set.PasoUltimaSync = 0;
                set.Password = null;
                set.VendedorId = null;
                SettingsBL.GuardarSettings(set);

                App.Db.Commit();

                // The in-memory URL and company code change only after the commit succeeds.
                SelridorService.SERVICE_URL = urlWS;                
                    AutenticacionBL.CodEmpresa = codEmpresa;
            }
            catch (Exception ex)
            {
                App.Db.Rollback();
                throw new BusinessException(ex.Message);
            }
        }

        /// <summary>
        /// The password is kept for the offline sign-in as "PBKDF2:salt:hash" (Base64), never as typed.
        /// </summary>
        private static string HashClave(string pwd)
        {
            // Draws a new 16-byte random salt on every call, so the same password yields a
            // different stored string each time.
            byte[] sal = RandomNumberGenerator.GetBytes(16);
            return "PBKDF2:" + Convert.ToBase64String(sal) + ":" + Convert.ToBase64String(DerivarClave(pwd, sal));
        }

        /// <summary>
        /// A password kept as typed by an earlier version is still compared as such; the sign-in
        /// that follows keeps it hashed.
        /// </summary>
        private static bool ClaveCoincide(string guardada, string pwd)
        {
            // Base64 text never contains ':', so a value written by HashClave always splits into
            // exactly three parts.
            string[] partes = guardada.Split(':');
            if (partes.Length != 3 || partes[0] != "PBKDF2")
                return guardada == pwd;
            byte[] hash = DerivarClave(pwd, Convert.FromBase64String(partes[1]));
            // FixedTimeEquals takes the same time whatever the position of the first differing
            // byte.
            return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(partes[2]));
        }

        private static byte[] DerivarClave(string pwd, byte[] sal)
        {
            // PBKDF2 with SHA-256, 100000 iterations and a 32-byte output; changing any of these
            // makes hashes already stored stop matching.
            return Rfc2898DeriveBytes.Pbkdf2(pwd, sal, 100000, HashAlgorithmName.SHA256, 32);
        }

        #endregion


    }
}
