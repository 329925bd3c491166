/*
 * Address model with length rules on its street and postal code.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace ExtWebApi.Models
{
    public class Adresse
    {
        [MinLength(3)]
        public string Strasse { get; set; }

        /// <summary>
        /// Together these allow a Plz of four or five characters.
        /// </summary>
        [MinLength(4)]
        [StringLength(5)]
        public string Plz { get; set; }
    }
}
