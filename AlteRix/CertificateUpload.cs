/*
 * Realm-stored record tying an audit to a business variable and a certification with its number;
 * the answer certification id alone may be null.
 */
using Realms;

namespace AlteRix
{
    public class CertificateUpload : RealmObject
    {
        [Preserve]
        public string Audit_Id { get; set; }
        [Preserve]
        public int BusinessVariable_Id { get; set; }
        [Preserve]
        public int? BusinessProfileAnswerCertification_Id { get; set; }
        [Preserve]
        public int Certification_Id { get; set; }
        [Preserve]
        public string CertificationNumber { get; set; }
        [Preserve]
        public CertificateUpload()
        {

        }

    }
}
