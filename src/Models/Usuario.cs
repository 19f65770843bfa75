/*
 * One user record serves as the SQLite row and as the JSON body exchanged with the server;
 * PostUsuario fills in the ID the server assigns.
 */
using System;
using SQLite;

namespace PELLATRA.Models
{
    public class Usuario
    {
        /// <summary>
        /// No AutoIncrement, so every unsaved user shares 0 and InsertOrReplace replaces whatever
        /// row already has the same ID.
        /// </summary>
        [PrimaryKey]
        public int ID { get; set; }
        public string FacebookID { get; set; }
        public string PrimeiroNome { get; set; }
        public string Sobrenome { get; set; }
        public string Email { get; set; }
        public string Senha { get; set; }
        public string Local { get; set; }
        public string Link { get; set; }
        public string Genero { get; set; }
        public bool IsVerified { get; set; }
        public string FotoUrl { get; set; }
        public string FacebookToken { get; set; }
        public string Nome { get; set; }
        public bool Ativo { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string CEP { get; internal set; }
        public string CellId { get; set; }
        /// <summary>
        /// Set to the local time at construction; a deserialized value, when present, overwrites
        /// it.
        /// </summary>
        public DateTime DataCadastro { get; set; } = DateTime.Now;
    }
}
