// Stand-in for Cae.Data.Model, the maker's security database model (the content of a cs-config file).
// Written from its caller SecurityServices.CsConfigMgr: only the tables and columns that it reads.
// Plain classes that XmlSerializer reads and writes (see SecurityDatabaseEncryptedFileFormatter).
using System;
using System.Collections.Generic;

namespace Cae.Data.Model
{
    public class SecurityDatabase
    {
        public List<Model> Models { get; set; } = new List<Model>();
        public List<Permission> Permissions { get; set; } = new List<Permission>();
        public List<SecuredObject> Objects { get; set; } = new List<SecuredObject>();
        public List<Operation> Operations { get; set; } = new List<Operation>();
        public List<PermissionObject> PermissionObjects { get; set; } = new List<PermissionObject>();
        public List<ObjectOperation> ObjectOperations { get; set; } = new List<ObjectOperation>();
        public List<Role> Roles { get; set; } = new List<Role>();
        public List<RolePermission> RolePermissions { get; set; } = new List<RolePermission>();
        public List<UserDetails> Users { get; set; } = new List<UserDetails>();
        public List<UserRole> UserRoles { get; set; } = new List<UserRole>();
        public List<UserPassword> UserPasswords { get; set; } = new List<UserPassword>();
        public List<SecurityPolicy> SecurityPolicies { get; set; } = new List<SecurityPolicy>();
        public List<Certificate> Certificates { get; set; } = new List<Certificate>();
    }

    public class Model { public int Id { get; set; } public string Name { get; set; } public string Description { get; set; } }
    public class Permission { public int Id { get; set; } public int ModelId { get; set; } public string Name { get; set; } }
    public class SecuredObject { public int Id { get; set; } public string Name { get; set; } }
    public class Operation { public int Id { get; set; } public string Name { get; set; } }
    public class PermissionObject { public int PermissionId { get; set; } public int ObjectId { get; set; } }
    public class ObjectOperation { public int ObjectId { get; set; } public int OperationId { get; set; } }
    public class Role { public int Id { get; set; } public string Name { get; set; } }
    public class RolePermission { public int RoleId { get; set; } public int PermissionId { get; set; } public bool IsEnabled { get; set; } }
    public class UserDetails { public int Id { get; set; } public string Username { get; set; } }
    public class UserRole { public int UserId { get; set; } public int RoleId { get; set; } }

    public enum UserPasswordType { ValidSecuredDomain }

    public class UserPassword
    {
        public int UserId { get; set; }
        public UserPasswordType PasswordType { get; set; }
        public DateTime CreateDate { get; set; }
        public byte[] PasswordSha256 { get; set; }
    }

    public class SecurityPolicy
    {
        public int Key { get; set; }
        public int CategoryId { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The numbers are those of UnitySecurityServer.eSecurityServerCertificateType, because CsConfigMgr
    /// casts one onto the other.
    /// </summary>
    public enum CertificateType { Whitelist = 0, RootCA = 1, IntermediateCA = 2 }

    public class Certificate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public CertificateType CertificateType { get; set; }
        public string DistinguishedName { get; set; }
        /// <summary>XmlSerializer sets it when the file holds a DistinguishedName.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool DistinguishedNameSpecified { get; set; }
        public string Description { get; set; }
        public byte[] Data { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
