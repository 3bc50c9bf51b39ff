/*
 * Carries one parsed payment from the parser to later steps. The constructor gives each instance a
 * new UniqueId and a Warnings dictionary seeded with the same seventeen keys, each mapped to an
 * empty string. Clone copies field by field, so the copy shares the original's Warnings
 * dictionary: a change made through one is seen by the other. The copy also keeps the same
 * UniqueId unless it is reassigned.
 */
using System;
using System.Collections.Generic;

namespace TelraNix
{

    public class Payment : ICloneable
    {
        private string giro;
        private string company;
        private string orgNr;
        private string product;
        private string iban;
        private string swift;
        private decimal amount;
        private DateTime date;
        private Guid uniqueId;
        /// <summary>
        /// PaymentNr and PaymentOrgNr start as empty strings while the other strings start as null;
        /// the parser treats a null Giro as meaning no payment.
        /// </summary>
        private string paymentNr = string.Empty;
        private string paymentOrgNr = string.Empty;
        private string giroInfo;
        private string vernr;
        private string valuta;
        private string type;
        private decimal amount2;
        private string levNr;
        private string betalfil;
        private string fromGiro;

        Dictionary<string,string> warnings;

        public Payment()
        {
            // Each key is added once, since a duplicate Add would throw; every new instance
            // therefore holds all seventeen keys.
            warnings = new Dictionary<string, string>();
            warnings.Add("fel", "");
            warnings.Add("bluff", "");
            warnings.Add("spärr", "");
            warnings.Add("limit", "");
            warnings.Add("dublett", "");
            warnings.Add("rating", "");
            warnings.Add("bank", "");
            warnings.Add("dublettMinus", "");
            warnings.Add("valutaChanged", "");
            warnings.Add("ocr", "");
            warnings.Add("ocrMinus", "");
            warnings.Add("active", "");
            warnings.Add("ocrPlus", "");
            warnings.Add("ftax", "");
            warnings.Add("ftaxOther", "");
            warnings.Add("personCheck", "");
            warnings.Add("avtalsLimit", "");
            UniqueId = Guid.NewGuid();
        }
        #region ICloneable Members

        /// <summary>
        /// The interface version returns the same shallow copy as the typed Clone below.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }
        public Payment Clone()
        {
            return (Payment)this.MemberwiseClone();
        }
        #endregion

        public string Valuta
        {
            get
            {
                return valuta;
            }
            set
            {
                valuta = value;
            }
        }

        public string Giro
        {
            get { return giro; }
            set { giro = value; }
        }

        public string Company
        {
            get { return company; }
            set { company = value; }
        }

        public string OrgNr
        {
            get { return orgNr; }
            set { orgNr = value; }
        }

        public string Product
        {
            get { return product; }
            set { product = value; }
        }

        public string IBAN
        {
            get { return iban; }
            set { iban = value; }
        }

        public string Swift
        {
            get { return swift; }
            set { swift = value; }
        }

        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        /// <summary>
        /// The setter replaces the whole dictionary, and the new one need not contain the seeded
        /// keys.
        /// </summary>
        public Dictionary<string, string> Warnings
        {
            get { return warnings; }
            set { warnings = value; }
        }
        public string PaymentNr
        {
            get
            {
                return paymentNr;
            }
            set
            {
                paymentNr = value;
            }
        }
        
        public string GiroInfo
        {
            get
            {
                return giroInfo;
            }
            set
            {
                giroInfo = value;
            }
        }


        public string Vernr
        {
            get
            {
                return vernr;
            }
            set
            {
                vernr = value;
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        /// <summary>
        /// Set in the constructor; ParseLinesUtl gives each clone a fresh value so the entries stay
        /// distinct.
        /// </summary>
        public Guid UniqueId
        {
            get
            {
                return uniqueId;
            }
            set
            {
                uniqueId = value;
            }
        }

        /// <summary>
        /// Only ParseLinesUtl fills Amount2; ParseLines leaves it at zero.
        /// </summary>
        public decimal Amount2
        {
            get { return amount2; }
            set { amount2 = value; }
        }

        public string LevNr
        {
            get { return levNr; }
            set { levNr = value; }
        }

        public string Betalfil
        {
            get { return betalfil; }
            set { betalfil = value; }
        }

        /// <summary>
        /// Sender giro taken from the file header (the last '11' line, or the first line in
        /// ParseLinesUtl), not from the record itself.
        /// </summary>
        public string Fromgiro
        {
            get { return fromGiro; }
            set { fromGiro = value; }
        }

        public string PaymentOrgNr
        {
            get { return paymentOrgNr; }
            set { paymentOrgNr = value; }
        }
    }
}
