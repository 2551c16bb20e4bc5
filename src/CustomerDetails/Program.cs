/*
 * Reads a customer's name, email and amount from the console and inserts them as a new Customer
 * row. It then opens a second connection and prints every customer row, newest id first. Both
 * steps use one connection string. Any exception is caught once and printed, so a failed insert
 * also skips the listing.
 */
using System;
using System.Data.SqlClient;
namespace CustomerDetails
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
               

                // The CUSTOMERDATA environment variable wins, and the built-in string using
                // Windows integrated security is only the fallback.
                string connectString = Environment.GetEnvironmentVariable("CUSTOMERDATA") ?? "Data Source= devbox.example\\SQLEXPRESS; Integrated Security=SSPI;Initial Catalog=CustomerData;";
                using (SqlConnection dbCon = new SqlConnection(connectString))
                {
                    
                        Console.Write("Enter Cutomer Name:");
                        string name = Console.ReadLine();
                        Console.Write("Enter Email:");
                        string email = Console.ReadLine();
                        Console.Write("Enter Amount:");
                        // int.Parse throws on empty, non-numeric or out-of-range input such as
                        // "12.5", which reaches the catch before any database call.
                        int amount = int.Parse(Console.ReadLine());

                        using (SqlCommand dbComSave = dbCon.CreateCommand())
                        {

                            dbComSave.CommandText = "Insert InTO Customer (Name,Email,Amount) Values (@name,@email,@amount)";
                            // Parameter names must match the placeholders in CommandText, and the
                            // input values stay out of the SQL text.
                            dbComSave.Parameters.AddWithValue("@name", name);
                            dbComSave.Parameters.AddWithValue("@email", email);
                            dbComSave.Parameters.AddWithValue("@amount", amount);
                            // The connection opens only after all input is read, so it is not held
                            // while waiting on the user.
                            dbCon.Open();
                            dbComSave.ExecuteNonQuery();
                            dbCon.Close();
                            Console.WriteLine();
                            Console.WriteLine("Save Data Successfully!");
                            Console.WriteLine();
                        }

                    
                }
                using (SqlConnection conn = new SqlConnection(connectString))
                {
                    conn.Open();
                    // Ordering by id descending puts the row just inserted first.
                    using (SqlCommand sqlCom = new SqlCommand("SELECT Name,Email,Amount FROM Customer order by id desc", conn))
                    {
                        using (SqlDataReader sqlReader = sqlCom.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                // Prints each of the three selected columns on its own line.
                                for (int index = 0; index < sqlReader.FieldCount; index++)
                                {
                                    Console.WriteLine(sqlReader.GetValue(index));
                                }
                                Console.WriteLine();
                            }
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
            
        }
    }
}
