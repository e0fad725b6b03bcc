/*
 * Holds one user: an Int64 id, the login, name, sex and code strings, and a set of boolean
 * permission flags. Every member is a private field behind a property that stores and returns the
 * value unchanged. The flags all read false on a new instance and stay independent, since nothing
 * here lets one flag imply or override another.
 */
using System;
using System.Xml.Serialization;

namespace MobileDataModel
{
    public class Usuario
    {
        private Int64 id;
        private String login;
        private String nombre;
        private String sexo;
        /// <summary>
        /// codigo is declared with the identity fields, but its property, Codigo, appears near the
        /// end. Both refer to the same stored string.
        /// </summary>
        private String codigo;
        /// <summary>
        /// Module access and the individual order permissions are separate flags. Setting
        /// accedeModuloPedidos true does not change puedeCrearPedido or puedeConsultarPedido.
        /// </summary>
        private bool accedeModuloPedidos;
        private bool puedeCrearPedido;
        private bool puedeConsultarPedido;
        /// <summary>
        /// The up and down edit permissions for price and bonus are four separate flags. Any
        /// combination can be stored.
        /// </summary>
        private bool puedeEditarPrecioAbajo;
        private bool puedeEditarPrecioArriba;
        private bool puedeEditarBonifAbajo;
        private bool puedeEditarBonifArriba;
        private bool puedeEditarDescPP;
        /// <summary>
        /// isAdmin is just another flag. The class does not make it grant the other permissions.
        /// </summary>
        private bool isAdmin;

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }

        public String Login
        {
            get { return login; }
            set { login = value; }
        }

        public String Nombre
        {
            get { return nombre; }
            set { nombre = value; }
        }

        public String Sexo
        {
            get { return sexo; }
            set { sexo = value; }
        }

        public Boolean AccedeModuloPedidos
        {
            get { return accedeModuloPedidos; }
            set { accedeModuloPedidos = value; }
        }

        public Boolean PuedeEditarPrecioAbajo
        {
            get { return puedeEditarPrecioAbajo; }
            set { puedeEditarPrecioAbajo = value; }
        }

        public Boolean PuedeEditarPrecioArriba
        {
            get { return puedeEditarPrecioArriba; }
            set { puedeEditarPrecioArriba = value; }
        }

        public Boolean PuedeEditarBonifAbajo
        {
            get { return puedeEditarBonifAbajo; }
            set { puedeEditarBonifAbajo = value; }
        }

        public Boolean PuedeEditarBonifArriba
        {
            get { return puedeEditarBonifArriba; }
            set { puedeEditarBonifArriba = value; }
        }

        public Boolean IsAdmin
        {
            get { return isAdmin; }
            set { isAdmin = value; }
        }

        public Boolean PuedeCrearPedido
        {
            get { return puedeCrearPedido; }
            set { puedeCrearPedido = value; }
        }

        public Boolean PuedeConsultarPedido
        {
            get { return puedeConsultarPedido; }
            set { puedeConsultarPedido = value; }
        }

        public String Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

        /// <summary>
        /// PuedeEditarDescPP, declared last, is stored apart from the other edit flags and also
        /// starts false.
        /// </summary>
        public Boolean PuedeEditarDescPP
        {
            get { return puedeEditarDescPP; }
            set { puedeEditarDescPP = value; }
        }
    }
}
