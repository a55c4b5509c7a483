namespace Zaltavan.School.Referrals;

public enum ReferralType
{
}
