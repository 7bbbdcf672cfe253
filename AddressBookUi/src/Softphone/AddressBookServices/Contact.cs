using System;
using System.Xml.Serialization;

namespace Softphone.AddressBookServices
{
	/// <summary>
	/// One entry of the address book: a nick name, the person's name, the personal part
	/// (e-mail, home address and the personal numbers) and the business part. AddressBookFile
	/// keeps it in the XML file; Tag is not kept.
	/// </summary>
	public class Contact
	{
		private string nickName;
		private object tag;
		private ContactName name = new ContactName();
		private PersonalInfo personal = new PersonalInfo();
		private BusinessInfo business = new BusinessInfo();

		public string NickName { get { return nickName; } set { nickName = value; } }

		/// <summary>
		/// Free for the user of the contact (AddressBookForm keeps the contact's list row here).
		/// </summary>
		[XmlIgnore]
		public object Tag { get { return tag; } set { tag = value; } }

		public ContactName Name { get { return name; } set { name = value; } }
		public PersonalInfo Personal { get { return personal; } set { personal = value; } }
		public BusinessInfo Business { get { return business; } set { business = value; } }
	}

	/// <summary>
	/// The name part of a contact.
	/// </summary>
	public class ContactName
	{
		private string firstName;
		private string middleInitial;
		private string lastName;
		private string honorific;

		public string FirstName { get { return firstName; } set { firstName = value; } }
		public string MiddleInitial { get { return middleInitial; } set { middleInitial = value; } }
		public string LastName { get { return lastName; } set { lastName = value; } }
		public string Honorific { get { return honorific; } set { honorific = value; } }
	}

	/// <summary>
	/// The personal part of a contact. AddressBookForm shows Work as the "Home" number and
	/// Europe as "Everywhere"; nothing in the editor fills Business.
	/// </summary>
	public class PersonalInfo
	{
		private EmailAddress email = new EmailAddress();
		private string alias;
		private PostalAddress address = new PostalAddress();
		private PhoneNumber work = new PhoneNumber();
		private PhoneNumber europe = new PhoneNumber();
		private PhoneNumber voip = new PhoneNumber();
		private PhoneNumber fax = new PhoneNumber();
		private PhoneNumber mobile = new PhoneNumber();
		private PhoneNumber pager = new PhoneNumber();
		private int pagerService;
		private PhoneNumber business = new PhoneNumber();

		public EmailAddress Email { get { return email; } set { email = value; } }
		public string Alias { get { return alias; } set { alias = value; } }
		public PostalAddress Address { get { return address; } set { address = value; } }
		public PhoneNumber Work { get { return work; } set { work = value; } }
		public PhoneNumber Europe { get { return europe; } set { europe = value; } }
		public PhoneNumber Voip { get { return voip; } set { voip = value; } }
		public PhoneNumber Fax { get { return fax; } set { fax = value; } }
		public PhoneNumber Mobile { get { return mobile; } set { mobile = value; } }
		public PhoneNumber Pager { get { return pager; } set { pager = value; } }

		/// <summary>
		/// The pager carrier's id, one of the values of AddressBookForm's pager-service list.
		/// </summary>
		public int PagerService { get { return pagerService; } set { pagerService = value; } }

		public PhoneNumber Business { get { return business; } set { business = value; } }
	}

	/// <summary>
	/// The business part of a contact.
	/// </summary>
	public class BusinessInfo
	{
		private PostalAddress address = new PostalAddress();
		private string company;
		private string jobTitle;
		private PhoneNumber work = new PhoneNumber();

		public PostalAddress Address { get { return address; } set { address = value; } }
		public string Company { get { return company; } set { company = value; } }
		public string JobTitle { get { return jobTitle; } set { jobTitle = value; } }
		public PhoneNumber Work { get { return work; } set { work = value; } }
	}

	public class EmailAddress
	{
		private string url;

		public string URL { get { return url; } set { url = value; } }
	}

	public class PostalAddress
	{
		private string streetAddress1;
		private string city;
		private string postalCode;
		private string state;
		private string country;

		public string StreetAddress1 { get { return streetAddress1; } set { streetAddress1 = value; } }
		public string City { get { return city; } set { city = value; } }
		public string PostalCode { get { return postalCode; } set { postalCode = value; } }
		public string State { get { return state; } set { state = value; } }
		public string Country { get { return country; } set { country = value; } }
	}

	/// <summary>
	/// A telephone number in three parts, as the editor takes it.
	/// </summary>
	public class PhoneNumber
	{
		private string countryCode;
		private string areaCode;
		private string e164;

		public string CountryCode { get { return countryCode; } set { countryCode = value; } }
		public string AreaCode { get { return areaCode; } set { areaCode = value; } }
		public string E164 { get { return e164; } set { e164 = value; } }

		/// <summary>
		/// The number to dial: country code, area code and number run together ("" when all
		/// three are empty). Not kept in the file.
		/// </summary>
		public string DialString
		{
			get { return countryCode + areaCode + e164; }
		}
	}
}
