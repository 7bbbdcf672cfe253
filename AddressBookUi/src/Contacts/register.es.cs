/*
 * Lists contact fields in pairs. Each base field has an even value and its Alt twin the next odd
 * one, e.g. Home is 4 and HomeAlt is 5.
 */
namespace Contacts
{
	using System;

	/// <summary>
	/// Summary description for ContactField.
	/// </summary>
	[Serializable()]		
	[AddressBookUi.Author("DorvaRex")]
	public enum ContactField
	{
		Name,
		NameAlt,
		Nickname,
		NicknameAlt,
		Home,
		HomeAlt,
		Work,
		WorkAlt,
		Mobile,
		MobileAlt,
		Fax,
		FaxAlt,
		Pager,
		PagerAlt,
		Email,
		EmailAlt,
		Company,
		CompanyAlt,
		Address,
		AddressAlt,
		Notes,
		NotesAlt,
		Photo,
		PhotoAlt,
		Website,
		WebsiteAlt,
		Birthday,
		BirthdayAlt
	}
}
