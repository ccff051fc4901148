namespace PelveTra.Models;

/// <summary>
/// Correspondence documents of the customer's policies.
/// </summary>
public class CorrespondenceDocs
{
    public List<PolicyDocuments>? Documents { get; set; }
}

/// <summary>
/// Documents of one policy.
/// </summary>
public class PolicyDocuments
{
    public string? PolicyNumber { get; set; }

    public List<Document>? Docs { get; set; }
}

/// <summary>
/// One correspondence document.
/// </summary>
public class Document
{
    public string? DocumentID { get; set; }

    public string? DocumentType { get; set; }

    public string? DocumentName { get; set; }

    public string? DocumentDate { get; set; }

    public bool IsNewDocument { get; set; }
}

/// <summary>
/// Body of the document service: the user and the (encrypted) document asked for.
/// </summary>
public class UserDocumentRequest<T1, T2>
{
    public UserDocumentRequest(T1 userName, T2 documentId)
    {
        this.UserName = userName;
        this.DocumentId = documentId;
    }

    public T1 UserName { get; set; }

    public T2 DocumentId { get; set; }
}
